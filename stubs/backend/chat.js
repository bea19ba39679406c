// Stands in for the product's REST backend and chat server (no real backend can be had here): chat rooms over socket.io 2 (Engine.IO 3) and the chat HTTP calls.
'use strict';
const { route, send, fail, camel, server } = require('./server');
const S = require('./store');
const { st, dealers } = S;

const io = require('socket.io')(server, { path: '/chat/socket.io', serveClient: false });

/** A room is `room_<customerId>_<dealerId>` of a known customer and a dealer with a customer manager. */
function roomFor(name) {
  const m = /^room_([^_]+)_([^_]+)$/.exec(typeof name === 'string' ? name : '');
  const d = m && dealers.get(m[2]);
  if (!m || !st.customers.has(m[1]) || !d || !d.customerManager) return null;
  if (!st.rooms.has(name)) {
    st.rooms.set(name, { id: S.newId('room'), room: name, customerId: m[1], dealerId: m[2], created: Date.now(), messages: [], reads: {} });
  }
  return st.rooms.get(name);
}
const managerOf = (r) => dealers.get(r.dealerId).customerManager;
const isMember = (r, userId) => userId === r.customerId || userId === managerOf(r).id;
const roomName = (v) => (v && typeof v === 'object' ? v.room : v);

function activity(r, userId) {
  const last = r.messages.length ? r.messages[r.messages.length - 1].timestamp : r.created;
  const read = r.reads[userId] || 0;
  const user = st.userActivity.get(userId);
  return { _id: r.id, timestamp: last, pending_msg_count: r.messages.filter((m) => m.user_id !== userId && m.timestamp > read).length,
    __v: 0, room: { room: r.room, dealer: userId !== r.customerId }, user: { id: userId, name: user ? user.name : null }, myId: userId };
}
function seen(id, name) {
  const u = st.userActivity.get(id) || { id, name: null };
  if (name) u.name = name;
  u.lastSeen = Date.now();
  st.userActivity.set(id, u);
}
/** Stores a message and sends it to everyone in the room, the sender included. */
function post(r, userId, userName, type, text, mediaPath) {
  const m = { _id: S.newId('msg'), room: r.room, user_id: userId, user_name: userName || (st.userActivity.get(userId) || {}).name || '',
    type: String(type == null || type === '' ? 1 : type), msg: text || '', timestamp: Date.now(), media_path: mediaPath || null };
  r.messages.push(m);
  r.reads[userId] = m.timestamp;
  seen(userId, userName);
  io.to(r.room).emit('ChatMessage', m);
  return m;
}

io.use((socket, next) => (S.tokenValid(socket.handshake.query.token) ? next() : next(new Error('Token de acceso no válido o caducado.'))));

io.on('connection', (socket) => {
  let joined = null; // { room, user }

  socket.on('SwitchRoom', (raw) => {
    const p = camel(raw || {});
    const user = p.user || {};
    const r = roomFor(roomName(p.nextRoom));
    if (!r || !isMember(r, user.id)) return;
    const current = roomName(p.currentRoom);
    if (joined && joined.room !== r.room) socket.leave(joined.room);
    if (current && current !== r.room) socket.leave(current);
    socket.join(r.room);
    joined = { room: r.room, user: { id: user.id, name: user.name || null } };
    seen(user.id, user.name);
    socket.emit('SwitchRoom', { room: r.room, user: joined.user });
    socket.to(r.room).emit('UserJoined', { room: r.room, user: joined.user, timestamp: Date.now() });
  });

  socket.on('RoomHistory', (raw) => {
    const p = camel(raw || {});
    const r = roomFor(roomName(p.room) || (joined && joined.room));
    if (!r || !joined || joined.room !== r.room) return;
    socket.emit('RoomHistory', r.messages);
  });

  socket.on('ChatMessage', (raw) => {
    const p = camel(raw || {});
    const r = roomFor(roomName(p.room) || (joined && joined.room));
    const userId = p.user_id || p.userId || (p.user && p.user.id) || (joined && joined.user.id);
    const text = p.msg ?? p.message ?? p.text;
    if (!r || !isMember(r, userId) || !joined || joined.room !== r.room || !String(text || '').trim()) return;
    post(r, userId, p.user_name || p.userName || (p.user && p.user.name), p.type, String(text), null);
  });

  socket.on('RoomActivity', (raw) => {
    const p = camel(raw || {});
    const r = roomFor(roomName(p.room) || (joined && joined.room));
    const userId = p.user_id || p.userId || (p.user && p.user.id) || p.myId || (joined && joined.user.id);
    if (!r || !isMember(r, userId)) return;
    r.reads[userId] = Date.now();
    seen(userId);
    socket.emit('RoomActivity', activity(r, userId));
  });
});

// ---------- chat HTTP (the token also travels in the query) ----------
const queryTokenOk = (res, query) => S.tokenValid(query.token) || (fail(res, 401, 'Token de acceso no válido o caducado.'), false);

route('GET', '/chat/api/room-activities', ({ res, query }) => {
  if (!queryTokenOk(res, query)) return;
  const rooms = [...st.rooms.values()].filter((r) => r.customerId === query.userId && (r.messages.length || r.reads[query.userId]));
  send(res, 200, rooms.map((r) => activity(r, query.userId)).sort((a, b) => b.timestamp - a.timestamp));
});

route('POST', '/chat/api/upload', ({ res, query, parts }) => {
  if (!queryTokenOk(res, query)) return;
  const field = (n) => { const p = parts.find((x) => x.name === n && !x.filename); return p ? p.data.toString('utf8') : null; };
  const file = parts.find((p) => p.name === 'sampleFile' && p.data.length);
  const r = roomFor(field('room'));
  if (!file) return fail(res, 400, 'Falta el fichero.');
  if (!r || !isMember(r, field('user_id'))) return fail(res, 403, 'No perteneces a esta sala.');
  const key = S.putMedia('chat', file);
  post(r, field('user_id'), field('user_name'), field('type'), field('msg'), key);
  send(res, 200, { path: key, url: `${S.BASE}/api/media/app/${key}` });
});

route('GET', '/chat/api/user-activity', ({ res, query }) => {
  if (!queryTokenOk(res, query)) return;
  const peers = new Map();
  for (const r of st.rooms.values()) {
    if (!isMember(r, query.userId)) continue;
    const other = query.userId === r.customerId ? managerOf(r).id : r.customerId;
    const u = st.userActivity.get(other);
    const name = u && u.name ? u.name : other === managerOf(r).id ? managerOf(r).name : null;
    peers.set(other, { id: other, name, lastSeen: u ? u.lastSeen : 0 });
  }
  send(res, 200, [...peers.values()]);
});

route('POST', '/chat/api/user-activity', ({ res, query, body }) => {
  if (!queryTokenOk(res, query)) return;
  if (!query.userId) return fail(res, 400, 'Falta el usuario.');
  seen(query.userId, body.name);
  send(res, 200, {});
});
