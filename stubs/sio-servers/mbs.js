// Stand-in for the managed-system backend (MBS), the vendor's server that registers managed
// machines and commands them; it isn't rebuilt, this only lets the service's SioMbs and its REST
// and token classes run against something. On 127.0.0.1 only, one HTTP server:
//  - socket.io (allowEIO3, for SocketIoClientDotNet 1.0.5): "register" is recorded, "rm-ping" goes
//    to each registered machine every PING_MS (default 30 s), its "rm-ping:response" is logged;
//    POST /invoke {hardwareId, method, args} sends an "rm-invoke" and answers with the machine's
//    "rm-invoke:response" (the operator's side, for trying commands by hand).
//  - POST /oauth2/token: password grant against the accounts in the JSON file MBS_ACCOUNTS
//    ({"login": "password"}; none: every sign-in is refused), refresh_token grant for tokens it issued.
//  - POST /api/client/start (with a bearer token once signed in), POST /api/client/auth-lost: recorded.
//  - GET /api/settings/metadata, /api/settings (bearer token): the JSON file MBS_SETTINGS; 404 without it.
//   node mbs.js [port]        (default 3001; MBS_PORT also sets it)
const http = require("http");
const fs = require("fs");
const crypto = require("crypto");
const { Server } = require("socket.io");

const port = Number(process.argv[2] || process.env.MBS_PORT || 3001);
const pingMs = Number(process.env.PING_MS || 30000);
const accounts = process.env.MBS_ACCOUNTS ? JSON.parse(fs.readFileSync(process.env.MBS_ACCOUNTS, "utf8")) : {};
const accessTokens = new Map();  // token -> login
const refreshTokens = new Map(); // token -> login
const machines = new Map();      // hardwareId -> socket
const log = (...args) => console.log(new Date().toISOString(), ...args);

const send = (res, status, body) => {
  res.writeHead(status, { "Content-Type": "application/json" });
  res.end(typeof body === "string" ? body : JSON.stringify(body));
};
const readBody = (req) => new Promise((resolve) => {
  let data = "";
  req.on("data", (chunk) => (data += chunk));
  req.on("end", () => resolve(data));
});
const bearer = (req) => accessTokens.get(String(req.headers.authorization || "").replace(/^Bearer /, ""));

function issue(res, login) {
  const access = crypto.randomBytes(24).toString("hex");
  const refresh = crypto.randomBytes(24).toString("hex");
  accessTokens.set(access, login);
  refreshTokens.set(refresh, login);
  send(res, 200, { access_token: access, refresh_token: refresh, token_type: "Bearer", expires_in: 3600 });
}

const httpServer = http.createServer(async (req, res) => {
  if (req.url.startsWith("/socket.io/")) return; // socket.io answers these
  const body = await readBody(req);
  const route = `${req.method} ${req.url.split("?")[0]}`;
  log(route);
  if (route === "POST /oauth2/token") {
    const form = new URLSearchParams(body);
    if (form.get("grant_type") === "password" && accounts[form.get("username")] !== undefined && accounts[form.get("username")] === form.get("password"))
      return issue(res, form.get("username"));
    if (form.get("grant_type") === "refresh_token" && refreshTokens.has(form.get("refresh_token")))
      return issue(res, refreshTokens.get(form.get("refresh_token")));
    return send(res, 400, { error: "invalid_grant", error_description: "sign-in refused" });
  }
  if (route === "POST /api/client/start") {
    log("client start", bearer(req) ? `signed in as ${bearer(req)}` : "not signed in", body);
    return send(res, 200, {});
  }
  if (route === "POST /api/client/auth-lost") {
    log("auth lost", body);
    return send(res, 200, {});
  }
  if (route === "GET /api/settings/metadata" || route === "GET /api/settings") {
    if (!bearer(req)) return send(res, 401, { error: "unauthorized" });
    if (!process.env.MBS_SETTINGS || !fs.existsSync(process.env.MBS_SETTINGS)) return send(res, 404, { error: "no settings" });
    if (route === "GET /api/settings") return send(res, 200, fs.readFileSync(process.env.MBS_SETTINGS, "utf8"));
    return send(res, 200, { Name: "settings.json", LastModified: fs.statSync(process.env.MBS_SETTINGS).mtime.toISOString() });
  }
  if (route === "POST /invoke") {
    const request = JSON.parse(body || "{}");
    const socket = machines.get(request.hardwareId) || [...machines.values()][0];
    if (!socket) return send(res, 404, { error: "no machine registered" });
    const callId = crypto.randomUUID();
    const timer = setTimeout(() => send(res, 504, { error: "no answer" }), 30000);
    const onResponse = (answer) => {
      if (!answer || answer.callId !== callId) return;
      clearTimeout(timer);
      socket.off("rm-invoke:response", onResponse);
      send(res, 200, answer);
    };
    socket.on("rm-invoke:response", onResponse);
    socket.emit("rm-invoke", { method: request.method, args: request.args || {}, callId, channel: "stand-in" });
    return;
  }
  send(res, 404, { error: "not found" });
});

const io = new Server({ allowEIO3: true });
io.attach(httpServer);
io.on("connection", (socket) => {
  log("connect", socket.id);
  socket.on("register", (msg) => {
    log("register", JSON.stringify(msg));
    if (msg && msg.hardwareId) machines.set(msg.hardwareId, socket);
  });
  socket.on("rm-ping:response", (msg) => log("rm-ping:response", JSON.stringify(msg)));
  socket.on("disconnect", (reason) => {
    log("disconnect", socket.id, reason);
    for (const [hid, s] of machines) if (s === socket) machines.delete(hid);
  });
});
setInterval(() => {
  for (const socket of machines.values()) socket.emit("rm-ping", { ping_time: new Date().toISOString() });
}, pingMs);

httpServer.listen(port, "127.0.0.1", () => log(`MBS stand-in listening on 127.0.0.1:${port}`));
