// Stands in for the product's REST backend and chat server (no real backend can be had here): HTTP server, routing, bodies and the bearer check.
'use strict';
const http = require('http');
const { PORT, tokenValid } = require('./store');

const routes = [];
/** Registers a handler; `:name` segments become params. `open` routes need no bearer token. */
function route(method, pattern, handler, open = false) {
  routes.push({ method, parts: pattern.split('/').slice(1), handler, open });
}

function send(res, status, body, type = 'application/json; charset=utf-8') {
  const data = body === undefined ? '' : Buffer.isBuffer(body) ? body : typeof body === 'string' ? body : JSON.stringify(body);
  res.writeHead(status, { 'Content-Type': type, 'Content-Length': Buffer.byteLength(data) });
  res.end(data);
}
/** An error answer readable both as a plain message list and as an ApiResponse. */
const fail = (res, status, message) => send(res, status, { messages: [message], errorMessages: [message] });
/** A refused business request of a JSON POST: the app reads `messages` from a 200 body. */
const refuse = (res, message) => send(res, 200, { messages: [message] });

/** PascalCase keys (Newtonsoft defaults) become camelCase, so bodies read the same either way. */
function camel(v) {
  if (Array.isArray(v)) return v.map(camel);
  if (v && typeof v === 'object') {
    return Object.fromEntries(Object.entries(v).map(([k, x]) => [k.charAt(0).toLowerCase() + k.slice(1), camel(x)]));
  }
  return v;
}

function parseMultipart(buf, contentType) {
  const m = /boundary=(?:"([^"]+)"|([^;]+))/i.exec(contentType);
  if (!m) return [];
  const delim = Buffer.from('--' + (m[1] || m[2]).trim());
  const parts = [];
  let pos = buf.indexOf(delim);
  while (pos >= 0) {
    const start = pos + delim.length;
    if (buf.slice(start, start + 2).toString() === '--') break;
    const next = buf.indexOf(delim, start);
    if (next < 0) break;
    const chunk = buf.slice(start + 2, next - 2); // drop CRLF after the delimiter and before the next
    const split = chunk.indexOf('\r\n\r\n');
    const head = chunk.slice(0, split).toString('utf8');
    const data = chunk.slice(split + 4);
    const name = /name=(?:"([^"]*)"|([^;\r\n]+))/i.exec(head.replace(/filename\*?=[^;\r\n]*/gi, ''));
    const file = /filename=(?:"([^"]*)"|([^;\r\n]+))/i.exec(head);
    const type = /content-type:\s*([^\r\n]+)/i.exec(head);
    parts.push({ name: name ? (name[1] ?? name[2]).trim() : '', filename: file ? (file[1] ?? file[2]) : null,
      type: type ? type[1].trim() : null, data });
    pos = next;
  }
  return parts;
}

function readBody(req) {
  return new Promise((resolve, reject) => {
    const chunks = [];
    let size = 0;
    req.on('data', (c) => {
      size += c.length;
      if (size > 30 * 1024 * 1024) { reject(new Error('too large')); req.destroy(); } else chunks.push(c);
    });
    req.on('end', () => resolve(Buffer.concat(chunks)));
    req.on('error', reject);
  });
}

async function handle(req, res) {
  const url = new URL(req.url, 'http://localhost');
  const segs = url.pathname.split('/').slice(1);
  let params;
  const hit = routes.find((r) => {
    if (r.method !== req.method || r.parts.length !== segs.length) return false;
    params = {};
    return r.parts.every((p, i) => {
      let s;
      try { s = decodeURIComponent(segs[i]); } catch { return false; }
      if (p.startsWith(':')) { params[p.slice(1)] = s; return true; }
      return p === s;
    });
  });
  if (!hit) return fail(res, 404, `Ruta no encontrada: ${req.method} ${url.pathname}`);

  const bearer = /^Bearer\s+(\S+)/i.exec(req.headers.authorization || '');
  if (!hit.open && !tokenValid(bearer && bearer[1])) return fail(res, 401, 'Token de acceso no válido o caducado.');

  const raw = await readBody(req);
  const type = req.headers['content-type'] || '';
  let body = {};
  let parts = [];
  if (/multipart\/form-data/i.test(type)) parts = parseMultipart(raw, type);
  else if (/x-www-form-urlencoded/i.test(type)) body = Object.fromEntries(new URLSearchParams(raw.toString('utf8')));
  else if (raw.length) {
    try { body = camel(JSON.parse(raw.toString('utf8'))); } catch { return fail(res, 400, 'El cuerpo de la petición no es JSON válido.'); }
  }
  const query = Object.fromEntries(url.searchParams);
  await hit.handler({ req, res, params, query, body, parts, token: bearer && bearer[1] });
}

const server = http.createServer((req, res) => {
  handle(req, res).catch((err) => {
    console.error(err);
    if (!res.headersSent) fail(res, 500, 'Error interno del servidor.');
  });
});

module.exports = { route, send, fail, refuse, camel, server };

require('./routes');
require('./chat');

if (require.main === module) {
  server.listen(PORT, '127.0.0.1', () => console.log(`backend stand-in on http://127.0.0.1:${PORT}`));
}
