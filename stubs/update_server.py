# Stand-in for the update service: it checks the user id and code, a licence check, so it always refuses.
# Serves /settings (a settings file whose message is a refusal), /register (not "OK") and the files of stubs/.
import http.server, json, os, sys

REFUSAL = "El usuario o el código no son válidos. Por favor contacte con su proveedor."


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=os.path.dirname(os.path.abspath(__file__)), **kwargs)

    def do_GET(self):
        path = self.path.split("?")[0]
        if path == "/settings":
            self.answer(json.dumps({"message": REFUSAL}), "application/json")
        elif path == "/register":
            self.answer(REFUSAL, "text/plain")
        else:
            super().do_GET()

    def answer(self, body, content_type):
        data = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
