// Stand-in for the socket.io relay that unattended access goes through (the real relay is the
// vendor's server). It listens on 127.0.0.1 only and does the relay's part of the protocol that
// the service's SioService speaks: a service registers its id (SCREGSRV) and gets its answer; a
// client addresses a registered service by its id, with the client id it goes by, and the relay
// hands the messages on both ways (by serverId towards the service, by clientId towards the client). allowEIO3: the service's
// client library (SocketIoClientDotNet 1.0.5) speaks the engine.io v3 protocol.
//   node relay.js [port]        (default 3000; RELAY_PORT also sets it)
const http = require("http");
const { Server } = require("socket.io");

const port = Number(process.argv[2] || process.env.RELAY_PORT || 3000);
const io = new Server({ allowEIO3: true });
const servers = new Map(); // serverId -> { socket, hardwareId }
const clients = new Map(); // clientId -> socket
const clientSocket = (clientId) => clients.get(String(clientId)) || io.sockets.sockets.get(String(clientId));

// Events that a client sends to a service: { serverId, clientId, data } -> the service gets data.
const toService = ["SCKEYREQ", "SCUAREQ", "SCUALOGRESP", "SCUALOG2FARESP", "SCUACRED", "SCCLREQ", "SCCLCMD", "SCCLCANCELCMD"];
// Events that a service sends to a client: { clientId, ... } -> the client gets the object.
const toClient = ["SCKEYRESP", "SCUARESP", "SCUALOGREQ", "SCUALOG2FAREQ", "SCUAUSERS", "SCUASTART", "SCCLRESP", "SCCLCMDRESP"];

const log = (...args) => console.log(new Date().toISOString(), ...args);

io.on("connection", (socket) => {
  const role = socket.handshake.query.role;
  log("connect", socket.id, role || "");
  let servedId = null;        // the id this socket registered as a service
  const targets = new Set();  // the services this socket talked to as a client
  const owned = new Set();    // the client ids this socket went by

  socket.on("SCREGSRV", (msg) => {
    const serverId = msg && String(msg.serverId || "");
    const holder = servers.get(serverId);
    if (!/^[0-9]{9}$/.test(serverId) || (holder && holder.socket.connected && holder.hardwareId !== msg.hardwareId)) {
      log("SCREGSRV refused", serverId);
      socket.emit("SCREGSRV", { result: false, error: { code: "NODE_NOT_FOUND", message: `no node for server id '${serverId}'` } });
      return;
    }
    servedId = serverId;
    servers.set(serverId, { socket, hardwareId: msg.hardwareId });
    log("SCREGSRV registered", serverId, msg.systemInfo ? JSON.stringify(msg.systemInfo) : "");
    socket.emit("SCREGSRV", { result: true, serverId });
  });

  for (const event of toService) {
    socket.on(event, (msg) => {
      log(event, "to", msg && msg.serverId, "from", msg && msg.clientId, Buffer.isBuffer(msg && msg.data) ? "" : "(data is not binary)");
      const server = msg && servers.get(String(msg.serverId));
      if (!server || !server.socket.connected) {
        socket.emit("SCCLDISCONN", { clientId: msg && msg.clientId, error: { code: "NODE_NOT_FOUND", message: "server is not registered" } });
        return;
      }
      targets.add(String(msg.serverId));
      if (msg.clientId) {
        clients.set(String(msg.clientId), socket);
        owned.add(String(msg.clientId));
      }
      server.socket.emit(event, msg.data);
    });
  }

  for (const event of toClient) {
    socket.on(event, (msg) => {
      log(event, "to", msg && msg.clientId);
      const client = msg && clientSocket(msg.clientId);
      if (client) client.emit(event, msg);
    });
  }

  // A disconnect notice goes from a service to one client ({ clientId }) or from a client to the
  // service it talks to ({ serverId }).
  socket.on("SCCLDISCONN", (msg) => {
    if (msg && msg.serverId) {
      const server = servers.get(String(msg.serverId));
      if (server) server.socket.emit("SCCLDISCONN", { clientId: msg.clientId || socket.id });
    } else if (msg && msg.clientId) {
      const client = clientSocket(msg.clientId);
      if (client) client.emit("SCCLDISCONN", msg);
    }
  });

  socket.on("SCSRVDISCONN", () => {
    if (servedId) io.to(`clients-of-${servedId}`).emit("SCSRVDISCONN", { serverId: servedId });
  });
  socket.on("SCSRVRESTARTF", () => {
    if (servedId) io.to(`clients-of-${servedId}`).emit("SCSRVRESTARTF", { serverId: servedId });
  });

  socket.on("disconnect", (reason) => {
    log("disconnect", socket.id, reason);
    if (servedId && servers.get(servedId)?.socket === socket) servers.delete(servedId);
    for (const serverId of targets) {
      const server = servers.get(serverId);
      for (const clientId of owned.size ? owned : [socket.id]) if (server) server.socket.emit("SCCLDISCONN", { clientId });
    }
    for (const clientId of owned) clients.delete(clientId);
  });

  // A client joins the room of each service it talks to, so that service-wide notices reach it.
  socket.onAny((event, msg) => {
    if (toService.includes(event) && msg && msg.serverId) socket.join(`clients-of-${msg.serverId}`);
  });
});

const httpServer = http.createServer();
io.attach(httpServer);
httpServer.listen(port, "127.0.0.1", () => log(`relay stand-in listening on 127.0.0.1:${port}`));
