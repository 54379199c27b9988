#!/usr/bin/env python3
"""Stand-in server for the services that can't be reached here.

It stands in for:
- Google's sign-in (accounts.google.com) and Drive v2 (www.googleapis.com),
- Microsoft's sign-in (login.live.com) and the Live Connect v5.0 OneDrive API (apis.live.net),
- the update and licence server (privatix.example), reached as an HTTP proxy.

The program reaches the first two through its service URL setting: a request for
https://HOST/PATH arrives here as /HOST/PATH. The last arrives through http_proxy, as an
absolute-form request. The sign-in pages consent for the user at once: they redirect to
redirect_uri with a fresh code. Files are kept in memory for as long as the server runs.
Every licence request is refused, as a licence server that says no.

    python3 stubs/standin_server.py [--port 8765] [--version 3.0.1] [--verbose]
"""
import argparse
import datetime
import json
import re
import secrets
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlencode, urlsplit

LOCK = threading.RLock()
CODES = set()    # authorization codes not yet exchanged
TOKENS = {}      # access token -> service
REFRESH = {}     # refresh token -> service
VERSION = None   # what version.txt holds

FOLDER_MIME = "application/vnd.google-apps.folder"
DRIVE = {"root": {"id": "root", "title": "My Drive", "mimeType": FOLDER_MIME, "parents": [],
                  "content": b"", "modifiedDate": None, "properties": []}}
DRIVE_QUOTA = 15 * 1024 ** 3

LIVE_ROOT = "folder.root"
LIVE = {LIVE_ROOT: {"id": LIVE_ROOT, "name": "SkyDrive", "type": "folder", "parent_id": None,
                    "description": "", "content": b"", "updated": None}}
LIVE_QUOTA = 5 * 1024 ** 3


def now():
    return iso(datetime.datetime.now(datetime.timezone.utc))


def iso(moment):
    return moment.astimezone(datetime.timezone.utc).strftime("%Y-%m-%dT%H:%M:%S.") + \
        "%03dZ" % (moment.microsecond // 1000)


def parse_iso(text):
    """Reads an ISO 8601 date such as .NET's "o" format (seven fraction digits)."""
    text = re.sub(r"(\.\d{6})\d+", r"\1", text.strip()).replace("Z", "+00:00")
    moment = datetime.datetime.fromisoformat(text)
    return moment if moment.tzinfo else moment.replace(tzinfo=datetime.timezone.utc)


def reply(status, body=b"", content_type="application/json", headers=None):
    if not isinstance(body, bytes):
        body = json.dumps(body).encode()
    return status, dict(headers or {}, **{"Content-Type": content_type}), body


def redirect(target, **params):
    return 302, {"Location": target + ("&" if "?" in target else "?") + urlencode(params)}, b""


class Request:
    def __init__(self, method, host, path, query, headers, body):
        self.method, self.host, self.path, self.headers, self.body = method, host, path, headers, body
        self.query = {k: v[0] for k, v in parse_qs(query, keep_blank_values=True).items()}

    def form(self):
        return {k: v[0] for k, v in parse_qs(self.body.decode(), keep_blank_values=True).items()}

    def json(self):
        return json.loads(self.body or b"{}")


def sign_in(req, service):
    """The authorize page and the token endpoint of an OAuth 2 sign-in."""
    if req.method == "GET":
        if req.query.get("response_type") != "code" or "redirect_uri" not in req.query:
            return reply(400, {"error": "invalid_request"})
        code = secrets.token_urlsafe(16)
        with LOCK:
            CODES.add(code)
        params = {"code": code}
        if "state" in req.query:
            params["state"] = req.query["state"]
        return redirect(req.query["redirect_uri"], **params)

    form = req.form()
    with LOCK:
        grant = form.get("grant_type")
        if grant == "authorization_code" and form.get("code") in CODES:
            CODES.discard(form["code"])
            refresh = secrets.token_urlsafe(24)
            REFRESH[refresh] = service
        elif grant == "refresh_token" and REFRESH.get(form.get("refresh_token")) == service:
            refresh = None
        else:
            return reply(400, {"error": "invalid_grant"})
        access = secrets.token_urlsafe(24)
        TOKENS[access] = service
    token = {"access_token": access, "token_type": "Bearer", "expires_in": 3600}
    if refresh:
        token["refresh_token"] = refresh
    return reply(200, token)


def google_accounts(req):
    if req.path == "/o/oauth2/auth" and req.method == "GET" or req.path == "/o/oauth2/token" and req.method == "POST":
        return sign_in(req, "google")
    return reply(404, {"error": "not_found"})


def drive_resource(f):
    resource = {"kind": "drive#file", "id": f["id"], "title": f["title"], "mimeType": f["mimeType"],
                "modifiedDate": f["modifiedDate"], "labels": {"starred": False, "hidden": False, "trashed": False},
                "parents": [{"kind": "drive#parentReference", "id": p, "isRoot": p == "root"} for p in f["parents"]],
                "properties": f["properties"]}
    if f["mimeType"] != FOLDER_MIME:
        resource["fileSize"] = str(len(f["content"]))
        resource["downloadUrl"] = "https://www.googleapis.com/drive/v2/files/%s?alt=media" % f["id"]
    return resource


def drive_delete(file_id):
    for child in [f["id"] for f in DRIVE.values() if file_id in f["parents"]]:
        drive_delete(child)
    DRIVE.pop(file_id, None)


def drive_list(q):
    parents = None
    for term in q.split(" and "):
        term = term.strip()
        match = re.fullmatch(r"'([^']*)' in parents", term)
        if match:
            parents = match.group(1)
        elif term != "trashed = false":
            return reply(400, {"error": {"code": 400, "message": "Invalid query: " + term}})
    items = [drive_resource(f) for f in DRIVE.values()
             if f["id"] != "root" and (parents is None or parents in f["parents"])]
    return reply(200, {"kind": "drive#fileList", "items": items})


def google_drive(req):
    auth = req.headers.get("Authorization", "")
    if TOKENS.get(auth[len("Bearer "):]) != "google":
        return reply(401, {"error": {"code": 401, "message": "Invalid Credentials"}})
    path, method = req.path, req.method
    if path == "/drive/v2/about" and method == "GET":
        used = sum(len(f["content"]) for f in DRIVE.values())
        return reply(200, {"kind": "drive#about", "quotaBytesTotal": str(DRIVE_QUOTA),
                           "quotaBytesUsedAggregate": str(used)})
    if path == "/drive/v2/files" and method == "GET":
        return drive_list(req.query.get("q", ""))
    if path == "/drive/v2/files" and method == "POST":
        data = req.json()
        parents = [p["id"] for p in data.get("parents") or [{"id": "root"}]]
        if any(DRIVE.get(p, {}).get("mimeType") != FOLDER_MIME for p in parents):
            return reply(404, {"error": {"code": 404, "message": "Parent not found"}})
        f = {"id": secrets.token_hex(12), "title": data.get("title", "Untitled"),
             "mimeType": data.get("mimeType", "application/octet-stream"), "parents": parents,
             "content": b"", "modifiedDate": now(), "properties": data.get("properties", [])}
        DRIVE[f["id"]] = f
        return reply(200, drive_resource(f))

    match = re.fullmatch(r"/(upload/)?drive/v2/files/([^/]+)(?:/children/([^/]+))?", path)
    f = DRIVE.get(match.group(3) or match.group(2)) if match else None
    if f is None or f["id"] == "root":
        return reply(404, {"error": {"code": 404, "message": "File not found"}})
    if match.group(1):
        if method != "PUT" or req.query.get("uploadType") != "media":
            return reply(400, {"error": {"code": 400, "message": "Unsupported upload"}})
        f["content"], f["modifiedDate"] = req.body, now()
        return reply(200, drive_resource(f))
    if match.group(3):
        if method != "DELETE" or match.group(2) not in f["parents"]:
            return reply(404, {"error": {"code": 404, "message": "Child not found"}})
        f["parents"].remove(match.group(2))
        if not f["parents"]:
            drive_delete(f["id"])
        return reply(204, b"")
    if method == "GET":
        if req.query.get("alt") == "media":
            return reply(200, f["content"], "application/octet-stream")
        return reply(200, drive_resource(f))
    if method == "POST" and req.headers.get("X-HTTP-Method-Override") == "PATCH":
        data = req.json()
        if "modifiedDate" in data and req.query.get("setModifiedDate") == "true":
            f["modifiedDate"] = iso(parse_iso(data["modifiedDate"]))
        if "title" in data:
            f["title"] = data["title"]
        return reply(200, drive_resource(f))
    if method == "DELETE":
        drive_delete(f["id"])
        return reply(204, b"")
    return reply(405, {"error": {"code": 405, "message": "Method not allowed"}})


def live_login(req):
    if req.path == "/oauth20_authorize.srf" and req.method == "GET" or req.path == "/oauth20_token.srf" and req.method == "POST":
        return sign_in(req, "live")
    return reply(404, {"error": "not_found"})


def live_metadata(entry):
    return {"id": entry["id"], "name": entry["name"], "type": entry["type"], "parent_id": entry["parent_id"],
            "description": entry["description"], "size": len(entry["content"]),
            "client_updated_time": entry["updated"], "updated_time": entry["updated"]}


def live_error(status, code, message):
    return reply(status, {"error": {"code": code, "message": message}})


def live_delete(entry_id):
    for child in [e["id"] for e in LIVE.values() if e["parent_id"] == entry_id]:
        live_delete(child)
    LIVE.pop(entry_id, None)


def live_child(folder_id, name):
    return next((e for e in LIVE.values() if e["parent_id"] == folder_id and e["name"] == name), None)


def live_api(req):
    if TOKENS.get(req.query.get("access_token")) != "live":
        return live_error(401, "request_token_invalid", "The access token isn't valid.")
    path, method = req.path, req.method
    if path == "/v5.0/me/skydrive/quota" and method == "GET":
        used = sum(len(e["content"]) for e in LIVE.values())
        return reply(200, {"quota": LIVE_QUOTA, "available": LIVE_QUOTA - used})
    match = re.fullmatch(r"/v5\.0/(me/skydrive|[^/]+)(/files(?:/([^/]+))?|/content)?", path)
    if not match:
        return live_error(404, "resource_not_found", "The resource could not be found.")
    entry = LIVE.get(LIVE_ROOT if match.group(1) == "me/skydrive" else match.group(1))
    if entry is None:
        return live_error(404, "resource_not_found", "The resource could not be found.")
    is_folder = entry["type"] == "folder"
    if match.group(3) is not None and method == "PUT" and is_folder:
        name = unquote(match.group(3))
        existing = live_child(entry["id"], name)
        if existing is not None and existing["type"] == "folder":
            return live_error(409, "resource_already_exists", "A folder has that name.")
        f = existing or {"id": "file." + secrets.token_hex(8), "name": name, "type": "file",
                         "parent_id": entry["id"], "description": ""}
        f["content"], f["updated"] = req.body, now()
        LIVE[f["id"]] = f
        return reply(201, {"id": f["id"], "name": f["name"], "source": "https://apis.live.net/v5.0/%s/content" % f["id"]})
    if match.group(2) == "/files" and method == "GET" and is_folder:
        return reply(200, {"data": [live_metadata(e) for e in LIVE.values() if e["parent_id"] == entry["id"]]})
    if match.group(2) == "/content" and method == "GET" and not is_folder:
        return reply(200, entry["content"], "application/octet-stream")
    if match.group(2) is None:
        if method == "GET":
            return reply(200, live_metadata(entry))
        if method == "POST" and is_folder:
            name = req.json().get("name")
            if not name:
                return live_error(400, "request_body_invalid", "The folder needs a name.")
            folder = live_child(entry["id"], name)
            if folder is None:
                folder = {"id": "folder." + secrets.token_hex(8), "name": name, "type": "folder",
                          "parent_id": entry["id"], "description": "", "content": b"", "updated": now()}
                LIVE[folder["id"]] = folder
            return reply(201, live_metadata(folder))
        if method == "PUT" and entry["id"] != LIVE_ROOT:
            data = req.json()
            entry["description"] = data.get("description", entry["description"])
            entry["name"] = data.get("name", entry["name"])
            return reply(200, live_metadata(entry))
        if method == "DELETE" and entry["id"] != LIVE_ROOT:
            live_delete(entry["id"])
            return reply(204, b"")
    return live_error(400, "request_method_invalid", "The request isn't supported.")


def privatix(req):
    if req.path.startswith("/AppLicenses/"):
        return reply(403, b"The licence server refuses every request here.", "text/plain")
    if req.path == "/Content/CloudClipboard/version.txt" and req.method == "GET" and VERSION:
        return reply(200, VERSION.encode(), "text/plain")
    return reply(404, b"Not found", "text/plain")


HOSTS = {
    "accounts.google.com": google_accounts,
    "www.googleapis.com": google_drive,
    "login.live.com": live_login,
    "apis.live.net": live_api,
    "privatix.example": privatix,
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    verbose = False

    def handle_any(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length else b""
        target = urlsplit(self.path)
        own = (target.hostname in ("127.0.0.1", "localhost", self.server.server_address[0])
               and (target.port or 80) == self.server.server_address[1])
        if target.scheme == "http" and not own:
            host, path = target.hostname, target.path or "/"
        else:
            host, _, rest = target.path.lstrip("/").partition("/")
            path = "/" + rest
        service = HOSTS.get(host)
        if service is None:
            status, headers, data = reply(502, b"This stand-in does not reach " + host.encode(), "text/plain")
        else:
            with LOCK:
                status, headers, data = service(Request(self.command, host, path, target.query, self.headers, body))
        self.send_response(status)
        for name, value in headers.items():
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = do_PUT = do_DELETE = do_PATCH = handle_any

    def log_message(self, fmt, *args):
        if self.verbose:
            super().log_message(fmt, *args)


def main():
    global VERSION
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=8765, help="0 picks a free port")
    parser.add_argument("--version", help="what Content/CloudClipboard/version.txt holds (none: 404)")
    parser.add_argument("--verbose", action="store_true", help="log every request to stderr")
    args = parser.parse_args()
    VERSION, Handler.verbose = args.version, args.verbose
    server = ThreadingHTTPServer((args.host, args.port), Handler)
    server.daemon_threads = True
    print("Stand-in server listening on http://%s:%d" % server.server_address, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
