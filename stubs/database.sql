-- Sample database, as the update service would serve it (built into stubs/database.mdb by ./run).
-- Descriptions are encrypted with the program's RC4.RC4Encrypt.
CREATE TABLE MainIndexDRUGS (Id INTEGER PRIMARY KEY, Nombre TEXT);
CREATE TABLE Interacciones (idDroga1 INTEGER, idDroga2 INTEGER, idDescripcion INTEGER, clasificacion TEXT);
CREATE TABLE descInteracciones (id INTEGER PRIMARY KEY, Descripcion TEXT);

INSERT INTO MainIndexDRUGS VALUES (1, 'Warfarina'), (2, 'Aspirina'), (3, 'Ibuprofeno'), (4, 'Omeprazol'), (5, 'Clopidogrel');

-- 1: "El ácido acetilsalicílico aumenta el efecto anticoagulante de la warfarina: mayor riesgo de hemorragia."
-- 2: "El ibuprofeno aumenta el riesgo de hemorragia; controlar el INR y mantenerlo < 5."
-- 3: "El omeprazol reduce la activación del clopidogrel y su efecto antiagregante."
-- 4: "El ibuprofeno puede reducir el efecto antiagregante del ácido acetilsalicílico."
INSERT INTO descInteracciones VALUES
  (1, 'Qz/YMPwz+71/1rPnKcCMrTR4vHqmqKlnfG3wmYJ3VgmQniKKPz3hDTl8wKvoGYJE/cZ8FzOSLMXjYLAOEflIDrtXBPqgI5hRz0cHDukgujusXqwKFxwc3LYZ1rMNrd7agpvfkKjjvMbF'),
  (2, 'Qz/Ymj8l4qt/kLfqI5SEtCp8vmekS2FnNXz23JBlVEyaj2PCPzyuGi14xLbmAsNJ5sFrCj2ZONuia6hLeNN/Dq4WSeyvJZte2FwFAPM892/7'),
  (3, 'Qz/YnDA14qtxjL3obMaApTJ6tTOpCiRqdnr2z4JhUq9NhGPOPz3hCzN207bjVoRY7MM/AXKGLInnaKEIRfINT7lCTeymI5tX3EAdCv0='),
  (4, 'Qz/Ymj8l4qt/kLfqI5SVtCJ9tTO3DmB+dmftmYZuGwmYjyDeNXGgBitwwrj1XIRL59t6WDaQNYlBr6cCVfINT7RTUOStIp9c1E2qwr9ptDX7');

INSERT INTO Interacciones VALUES
  (1, 2, 1, 'A'), (2, 1, 1, 'A'),
  (1, 3, 2, 'A'),
  (5, 4, 3, 'B'), (4, 5, 3, 'B'),
  (3, 2, 4, 'C');
