#!/usr/bin/python3
"""Stand-in for the baby-diary cloud service, its file farm and the QQ/Weibo sign-in APIs.

Serves HTTPS on 127.0.0.1 (port 8443 for the cloud, 443 for the sign-in hosts) from data.json,
keeping what the program sends in memory and uploaded files under the store folder.
GET /_state answers what it holds, for the tests."""
import warnings; warnings.simplefilter("ignore", DeprecationWarning)
import base64, cgi, hashlib, hmac, http.server, io, json, os, secrets, ssl, struct, sys, threading, time, urllib.parse
from Cryptodome.Cipher import DES

HERE = os.path.dirname(os.path.abspath(__file__))
APP_SECRET = os.environ.get("CLOUD_APP_SECRET", "YOUR_APP_SECRET_D")
S_INVALIDTOKEN = 1001
ERR_SIGN, ERR_LOGIN, ERR_NOT_SIGNED_IN, ERR_NO_RIGHT, ERR_BAD_REQUEST = 1002, 2001, 2002, 2003, 2004
FILE_TYPES = {".jpg": 1001, ".jpeg": 1001, ".png": 1002, ".gif": 1003, ".bmp": 1004}

data = json.load(open(os.path.join(HERE, "data.json"), encoding="utf-8"))
store = os.environ.get("CLOUD_STORE", "/tmp/cloud-store")
os.makedirs(store, exist_ok=True)
lock = threading.Lock()
tokens = {}  # token -> uid or None
state = {"logs": [], "errors": [], "uploads": [], "entries": []}
next_id = [100000]


def new_id():
    next_id[0] += 1
    return next_id[0]


def now_ms():
    return int(time.time() * 1000)


def sign(values):
    text = APP_SECRET + "".join(sorted(values)) + APP_SECRET
    digest = hmac.new(APP_SECRET.encode(), text.encode("utf-8"), hashlib.sha1).digest()
    return base64.b64encode(digest).decode().replace("/", "_").replace("+", ".")


def pwd_decode(token, text):
    """Undoes the client's PwdMaker.encode: DES-CBC under the secret's first 8 characters,
    the text wrapped in two pieces of the token."""
    raw = base64.b64decode(text.replace("_", "/").replace(".", "+"))
    plain = DES.new(APP_SECRET[:8].encode(), DES.MODE_CBC, bytes(range(1, 9))).decrypt(raw)
    plain = plain[:-plain[-1]].decode("utf-8")
    n = len(token)
    head, tail = token[:n // 5], token[n * 3 // 5:n * 4 // 5]
    return plain[len(head):len(plain) - len(tail)]


def image_size(blob):
    if blob[:8] == b"\x89PNG\r\n\x1a\n":
        return struct.unpack(">II", blob[16:24])
    i = 2
    while blob[:2] == b"\xff\xd8" and i + 9 < len(blob):
        marker, length = blob[i + 1], struct.unpack(">H", blob[i + 2:i + 4])[0]
        if marker in (0xC0, 0xC1, 0xC2):
            h, w = struct.unpack(">HH", blob[i + 5:i + 9])
            return w, h
        i += 2 + length
    return 0, 0


def user(uid):
    return next((u for u in data["users"] if u["uid"] == uid), None)


def baby_right(bid, uid):
    baby = next((b for b in data["babies"] if b["bid"] == bid), None)
    return None if baby is None else baby["relatives"].get(str(uid))


def user_data(u):
    return {k: u[k] for k in ("uid", "screenName", "email") if k in u}


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s [%s]\n" % (self.headers.get("Host"), fmt % args, self.headers.get("User-Agent")))

    def send(self, code, body, ctype="application/json"):
        if isinstance(body, (dict, list)):
            body = json.dumps(body, ensure_ascii=False)
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.handle_request(None)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.handle_request(self.rfile.read(length))

    def handle_request(self, body):
        url = urllib.parse.urlsplit(self.path)
        pairs = urllib.parse.parse_qsl(url.query, keep_blank_values=True)
        params = dict(pairs)
        host = (self.headers.get("Host") or "").split(":")[0]
        path = url.path
        with lock:
            if host in ("graph.qq.com", "api.weibo.com"):
                return self.sign_in_service(path, params)
            if path.startswith("/farm1/") or path.startswith("/app/"):
                return self.serve_file(os.path.basename(path))
            if path == "/_state":
                return self.send(200, state)
            values = [v for k, v in pairs if k != "sign"]
            if params.get("sign") != sign(values):
                return self.send(200, {"rc": ERR_SIGN, "errorInfo": "bad sign"})
            token = params.get("token")
            if path != "/auth" and token not in tokens:
                return self.send(200, {"rc": S_INVALIDTOKEN, "errorInfo": "invalid token"})
            handler = ROUTES.get(path)
            if handler is None:
                return self.send(404, {"rc": ERR_BAD_REQUEST, "errorInfo": "no such api"})
            try:
                res = handler(self, params, body, tokens.get(token))
            except (KeyError, ValueError, TypeError) as e:
                res = {"rc": ERR_BAD_REQUEST, "errorInfo": "bad request: %s" % e}
            res.setdefault("rc", 0)
            self.send(200, res)

    def serve_file(self, name):
        for folder in (store, os.path.join(HERE, "files")):
            path = os.path.join(folder, name)
            if os.path.isfile(path):
                return self.send(200, open(path, "rb").read(), "application/octet-stream")
        self.send(404, "<?xml version=\"1.0\"?><Error><Code>NoSuchKey</Code></Error>", "application/xml")

    def sign_in_service(self, path, params):
        sns = data["snsTokens"].get(params.get("access_token"))
        if sns is None:
            return self.send(200, {"ret": -1, "error": "invalid token"})
        if path == "/oauth2.0/me":
            return self.send(200, "callback( %s );" % json.dumps({"client_id": sns["client_id"], "openid": sns["openid"]}), "text/plain")
        if path == "/user/get_user_info":
            return self.send(200, {"ret": 0, "nickname": sns["nickname"]})
        if path == "/2/users/show.json" and params.get("uid") == sns.get("uid"):
            return self.send(200, {"id": int(sns["uid"]), "screen_name": sns["screen_name"], "name": sns["screen_name"]})
        self.send(404, {"ret": -1, "error": "no such api"})

    # --- the cloud's APIs: each takes the query, the body and the signed-in uid ---

    def auth(self, params, body, uid):
        token = secrets.token_hex(16)
        tokens[token] = None
        return {"token": token}

    def login(self, params, body, uid):
        req, token = json.loads(body), params["token"]
        account, pwd = pwd_decode(token, req["account"]), pwd_decode(token, req["pwd"])
        u = next((u for u in data["users"] if u["account"] == account and u["pwd"] == pwd), None)
        if u is None:
            return {"rc": ERR_LOGIN, "errorInfo": "用户名或密码错误"}
        tokens[token] = u["uid"]
        return {"uid": u["uid"], "userData": user_data(u)}

    def login_sns(self, params, body, uid):
        req, token = json.loads(body), params["token"]
        sns_uid = pwd_decode(token, req["snsUid"])
        known = [t for t in data["snsTokens"].values() if sns_uid in (t.get("openid"), t.get("uid"))]
        u = next((u for u in data["users"] for s in u["sns"] if s["type"] == req["snsType"] and s["uid"] == sns_uid), None)
        if u is None or not known or req["snsToken"] not in data["snsTokens"]:
            return {"rc": ERR_LOGIN, "errorInfo": "该帐号未绑定"}
        tokens[token] = u["uid"]
        return {"uid": u["uid"], "userData": user_data(u)}

    def logout(self, params, body, uid):
        tokens[params["token"]] = None
        return {}

    def file_config(self, params, body, uid):
        types = [{"fileType": t, "ext": e, "thumbExt": e} for e, t in FILE_TYPES.items() if e != ".jpeg"]
        return {"fileTypeList": types, "farmDataList": [{"id": 1, "url": "https://apifile.%s/farm1" % self.cloud_host()}]}

    def cloud_host(self):
        return self.headers.get("Host").split(".", 1)[1]

    def upload_server(self, params, body, uid):
        return {"server": {"area": "local", "server": "apifilefront." + self.cloud_host()}}

    def upload(self, params, body, uid):
        env = {"REQUEST_METHOD": "POST", "CONTENT_TYPE": self.headers["Content-Type"], "CONTENT_LENGTH": str(len(body))}
        form = cgi.FieldStorage(fp=io.BytesIO(body), environ=env)
        item = form["file"]
        blob, ext = item.file.read(), os.path.splitext(item.filename)[1].lower()
        fid, secret = new_id(), secrets.token_hex(4)
        name = "%d_%s%s" % (fid, secret, ".jpg" if ext == ".jpeg" else ext)
        open(os.path.join(store, name), "wb").write(blob)
        w, h = image_size(blob)
        fd = {"fid": fid, "secret": secret, "farm": 1, "fileType": FILE_TYPES.get(ext, 1001), "width": w, "height": h,
              "size": len(blob), "status": 1, "owner": uid, "uploadTime": now_ms(), "name": item.filename}
        state["uploads"].append(fd)
        return {"fileData": fd}

    def acti_new(self, params, body, uid):
        acti, bid = json.loads(body), int(params["bid"])
        if baby_right(bid, uid) is None:
            return {"rc": ERR_NO_RIGHT, "errorInfo": "no right"}
        acti.update(actid=new_id(), bid=bid, owner=uid, ownerName=user(uid)["screenName"], updateTime=now_ms(),
                    createTime=now_ms(), status=0, local=None)
        for item in acti.get("itemList") or []:
            item.update(itemid=new_id(), actid=acti["actid"], local=None)
        data["activities"].append(acti)
        state["entries"].append(acti)
        return {"acti": acti}

    def acti_list(self, params, body, uid):
        bid, start, count = int(params["bid"]), int(params.get("start", 0)), int(params["count"])
        entries = sorted((a for a in data["activities"] if a["bid"] == bid and a["updateTime"] > start), key=lambda a: a["updateTime"])
        return {"list": entries[:count]}

    def babies(self, params, body, uid):
        if uid is None:
            return {"rc": ERR_NOT_SIGNED_IN, "errorInfo": "not signed in"}
        result = []
        for b in data["babies"]:
            right = b["relatives"].get(str(uid))
            if right is not None:
                baby = {k: v for k, v in b.items() if k != "relatives"}
                baby.update(right=right, guardian=right == 1, relativesNum=len(b["relatives"]),
                            actiNum=sum(1 for a in data["activities"] if a["bid"] == b["bid"]))
                result.append(baby)
        return {"list": result}

    def of_baby(self, kind, params, uid):
        bid = int(params["bid"])
        if baby_right(bid, uid) is None:
            raise KeyError("bid")
        return [r for r in data[kind] if r["bid"] == bid]

    def relatives(self, params, body, uid):
        return {"list": self.of_baby("relatives", params, uid)}

    def vaccines(self, params, body, uid):
        return {"list": self.of_baby("vaccines", params, uid)}

    def growth(self, params, body, uid):
        end, count = int(params.get("end", 2 ** 62)), int(params["count"])
        rows = sorted((g for g in self.of_baby("growth", params, uid) if g["recordTime"] <= end), key=lambda g: -g["recordTime"])
        return {"list": rows[:count]}

    def update(self, params, body, uid):
        v = max(data["versions"], key=lambda v: v["versionCode"])
        return {"newVersion": v["versionCode"] > int(params["appVCode"]), "version": v["version"], "versionCode": v["versionCode"],
                "des": v["des"], "downloadUrl": "https://api.%s/app/%s" % (self.cloud_host(), v["file"])}

    def report_error(self, params, body, uid):
        state["errors"].append(dict(json.loads(body), errorInfo=params.get("errorInfo")))
        return {}

    def log(self, params, body, uid):
        state["logs"].append(json.loads(body)["data"])
        return {}


ROUTES = {
    "/auth": Handler.auth, "/user/login": Handler.login, "/user/login/sns": Handler.login_sns,
    "/user/logout": Handler.logout, "/file/config/get": Handler.file_config,
    "/file/upload/server/get": Handler.upload_server, "/file/upload": Handler.upload,
    "/acti/new": Handler.acti_new, "/acti/pctools/get": Handler.acti_list, "/baby/list/get": Handler.babies,
    "/baby/relative/list/get": Handler.relatives, "/vaccine/baby/data/get": Handler.vaccines,
    "/growth/get": Handler.growth, "/commons/app/update": Handler.update,
    "/commons/report/client/error": Handler.report_error, "/pctool": Handler.log,
}


def serve(port, context):
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()


if __name__ == "__main__":
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(sys.argv[1], sys.argv[2])
    threading.Thread(target=serve, args=(443, context), daemon=True).start()
    serve(int(sys.argv[3]) if len(sys.argv) > 3 else 8443, context)
