/*
 * Checks the pages the main window builds for one and for two selected drugs, using a database
 * that is downloaded and saved into the test folder before each test.
 */
using Privodex;
using Xunit;

namespace Privodex.Tests
{
    public class MainWindowTests : Install
    {
        MainWindow window;

        public MainWindowTests(){
            Updater updater = downloadDatabase("database.mdb");
            updater.SaveRemoteSettingsFile();
            // Interactions must be loaded before any selection builds a page.
            Interacciones.Init();
            window = new MainWindow(updater);
            window.Show();
        }

        string select(params string[] names){
            window.lstDrugs.ClearSelected();
            // Each SetSelected raises the selection handler, so the returned text reflects the
            // full final selection; an unknown name gives index -1, which SetSelected rejects with
            // an exception.
            foreach(string name in names) window.lstDrugs.SetSelected(window.lstDrugs.FindStringExact(name), true);
            return window.page.Text;
        }

        [Fact]
        public void oneDrugShowsEachOfItsInteractions(){
            string page = select("Warfarina");

            Assert.Contains("<h2>Warfarina</h2>", page);
            Assert.Contains("<h3>Aspirina</h3><p>El ácido acetilsalicílico aumenta el efecto anticoagulante", page);
            // The less-than sign before a digit reaches the page escaped as &lt;.
            Assert.Contains("<h3>Ibuprofeno</h3><p>El ibuprofeno aumenta el riesgo de hemorragia; controlar el INR y mantenerlo &lt;5.</p>", page);
            Assert.EndsWith("</div></body></html>", page);
        }

        [Fact]
        public void twoDrugsShowTheirPairsInteractionOrSayThereIsNone(){
            string page = select("Clopidogrel", "Omeprazol");
            Assert.Contains("<h2>Clopidogrel</h2><h3>Omeprazol</h3><p>El omeprazol reduce la activación del clopidogrel", page);
            Assert.Contains("<h2>Omeprazol</h2><h3>Clopidogrel</h3>", page);

            page = select("Aspirina", "Omeprazol");
            Assert.Contains("<p>No se han encontrado interacciones.</p>", page);
            Assert.DoesNotContain("<h3>", page);
        }
    }
}
