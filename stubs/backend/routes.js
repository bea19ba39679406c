// Stands in for the product's REST backend and chat server (no real backend can be had here): the REST endpoints, one handler each.
'use strict';
const crypto = require('crypto');
const { route, send, fail, refuse } = require('./server');
const S = require('./store');
const { st, dealers } = S;

const page = (res, status, text) => send(res, status, `<!DOCTYPE html><html lang="es"><meta charset="utf-8"><body><p>${text}</p></body></html>`, 'text/html; charset=utf-8');
const customerOr404 = (res, id) => st.customers.get(id) || (fail(res, 404, `El cliente ${id} no existe.`), null);
const dealerOr404 = (res, id) => dealers.get(id) || (fail(res, 404, `El concesionario ${id} no existe.`), null);
const modelName = (code) => (S.models.find((m) => m.id === code) || {}).name;

// ---------- token ----------
route('POST', '/oauth/token', ({ res, body }) => {
  const ok = body.grant_type === 'password'
    && body.username === (process.env.API_USERNAME || '<api-username>')
    && body.password === (process.env.API_PASSWORD || '<api-password>')
    && body.client_id === (process.env.API_CLIENT_ID || '<client-id>');
  if (!ok) return send(res, 401, { error: 'invalid_client', error_description: 'Credenciales de la aplicación no válidas.' });
  send(res, 200, S.issueToken());
}, true);

// ---------- accounts ----------
route('POST', '/api/registration/quicksignin', ({ res, body }) => {
  const email = String(body.email || '').trim();
  if (!S.emailOk(email)) return refuse(res, 'El email no es válido.');
  if (String(body.credentials || '').length < 6 || String(body.credentials).length > 12) return refuse(res, 'La contraseña debe tener entre 6 y 12 caracteres.');
  const existing = S.accountByEmail(email);
  if (existing && !existing.active) return refuse(res, `La cuenta ${email} está pediente de activar`);
  if (existing) return refuse(res, `Ya existe una cuenta registrada con el email ${email}.`);
  const customer = { id: S.newId('cus'), name: null, surnames: null, email, prefixMobilePhone: null, mobilePhone: null,
    fixedPhone: null, documentId: null, gender: null, birthDate: 0, photoSrc: null, rgpd: false, favoriteDealerId: null,
    favoriteVehicleId: null, numberOfAdultChildren: 0, numberOfBabies: 0, numberOfChildren: 0, address: S.emptyAddress(),
    devices: [], vehicles: [], preferences: [], notifications: [] };
  if (body.device) customer.devices.push({ ...body.device, id: S.newId('dev') });
  st.customers.set(customer.id, customer);
  const acc = { id: S.newId('acc'), email, password: S.hashPassword(body.credentials), active: false,
    customerId: customer.id, onboardingComplete: false, rgpd: false };
  st.accounts.set(acc.id, acc);
  S.sendActivation(acc);
  send(res, 200, { id: acc.id, customerId: acc.customerId, onboardingComplete: false, rgpd: false });
});

route('POST', '/api/account/login', ({ res, body }) => {
  const acc = S.accountByEmail(body.email);
  if (!acc || !S.passwordMatches(body.credentials || '', acc.password)) return refuse(res, 'Usuario o contraseña incorrectos.');
  if (!acc.active) return refuse(res, `La cuenta ${acc.email} está pediente de activar`);
  const c = st.customers.get(acc.customerId);
  send(res, 200, { id: acc.id, customerId: acc.customerId, onboardingComplete: acc.onboardingComplete, rgpd: c.rgpd });
});

route('POST', '/api/registration/confirmation/resend', ({ res, body }) => {
  const acc = S.accountByEmail(body.email);
  if (!acc) return refuse(res, `No existe ninguna cuenta con el email ${body.email}.`);
  if (acc.active) return refuse(res, 'La cuenta ya está activada.');
  S.sendActivation(acc);
  send(res, 200, {});
});

route('GET', '/api/registration/activate', ({ res, query }) => {
  const link = st.links.get(query.token);
  if (!link || link.kind !== 'activate' || link.expires < Date.now()) return page(res, 400, 'El enlace de activación no es válido o ha caducado.');
  st.links.delete(query.token);
  const acc = st.accounts.get(link.accountId);
  acc.active = true;
  S.notify(acc.customerId, 'Cuenta activada', 'Tu cuenta Valvivia ya está activa. ¡Bienvenido!');
  page(res, 200, `La cuenta ${acc.email} se ha activado. Ya puedes iniciar sesión en la aplicación.`);
}, true);

route('POST', '/api/registration/credentials/recovering', ({ res, body }) => {
  const acc = S.accountByEmail(body.email);
  if (!acc) return refuse(res, `No existe ninguna cuenta con el email ${body.email}.`);
  if (!acc.active) return refuse(res, `La cuenta ${acc.email} está pediente de activar`);
  S.mail(acc.email, 'Recupera tu contraseña', 'Hola,\n\nhemos recibido una petición para recuperar tu contraseña. Abre este enlace y te daremos una nueva:', 'restore', acc.id);
  send(res, 200, {});
});

route('GET', '/api/registration/credentials/restore', ({ res, query }) => {
  const link = st.links.get(query.token);
  if (!link || link.kind !== 'restore' || link.expires < Date.now()) return page(res, 400, 'El enlace de recuperación no es válido o ha caducado.');
  st.links.delete(query.token);
  const acc = st.accounts.get(link.accountId);
  const password = crypto.randomBytes(6).toString('base64').replace(/[^A-Za-z0-9]/g, 'x').slice(0, 8);
  acc.password = S.hashPassword(password);
  page(res, 200, `Tu nueva contraseña es: <b id="password">${password}</b>`);
}, true);

route('POST', '/api/customers/email/change-request', ({ res, body }) => {
  const acc = S.accountByCustomer(body.customerId);
  if (!acc) return refuse(res, `El cliente ${body.customerId} no existe.`);
  const email = String(body.email || '').trim();
  if (!S.emailOk(email)) return refuse(res, 'El email no es válido.');
  if (S.accountByEmail(email)) return refuse(res, `El email ${email} ya está en uso.`);
  S.mail(email, 'Confirma tu nuevo email', `Hola,\n\nhas pedido cambiar el email de tu cuenta de ${acc.email} a ${email}. Para confirmarlo abre este enlace:`, 'email', acc.id, { email });
  send(res, 200, {});
});

route('POST', '/api/customers/email/check', ({ res, body }) => {
  send(res, 200, S.emailOk(body.email) && !S.accountByEmail(body.email));
});

route('GET', '/api/customers/email/confirm', ({ res, query }) => {
  const link = st.links.get(query.token);
  if (!link || link.kind !== 'email' || link.expires < Date.now()) return page(res, 400, 'El enlace de confirmación no es válido o ha caducado.');
  if (S.accountByEmail(link.email)) return page(res, 409, `El email ${link.email} ya está en uso.`);
  st.links.delete(query.token);
  const acc = st.accounts.get(link.accountId);
  acc.email = link.email;
  st.customers.get(acc.customerId).email = link.email;
  S.notify(acc.customerId, 'Email actualizado', `El email de tu cuenta es ahora ${link.email}.`);
  page(res, 200, `El email de tu cuenta se ha cambiado a ${link.email}.`);
}, true);

route('POST', '/api/registration/onboarding', ({ res, body }) => {
  const acc = st.accounts.get(body.accountId);
  if (!acc || !acc.active) return refuse(res, 'La cuenta no existe o no está activada.');
  const c = st.customers.get(acc.customerId);
  const cu = body.customer || {};
  if (cu.favoriteDealerId && !dealers.has(cu.favoriteDealerId)) return refuse(res, `El concesionario ${cu.favoriteDealerId} no existe.`);
  const ve = body.vehicle;
  const plate = ve && ve.plate ? S.normPlate(ve.plate) : null;
  if (plate && !S.plateOk(plate)) return refuse(res, `La matrícula ${ve.plate} no es válida.`);
  if (plate && ownerOfPlate(plate, c.id)) return refuse(res, `La matrícula ${plate} ya está registrada.`);
  for (const k of ['name', 'surnames', 'mobilePhone', 'prefixMobilePhone', 'favoriteDealerId']) if (cu[k] != null) c[k] = cu[k];
  if (plate) {
    let v = c.vehicles.find((x) => x.plate === plate);
    if (!v) c.vehicles.push(v = newVehicle(ve, plate));
    c.favoriteVehicleId = v.id;
  }
  acc.onboardingComplete = true;
  S.notify(c.id, 'Bienvenido a Valvivia', 'Ya tienes tu concesionario y tu vehículo en la aplicación.');
  send(res, 200, { id: acc.id, customerId: c.id, onboardingComplete: true });
});

// ---------- customers ----------
function ownerOfPlate(plate, exceptCustomerId) {
  return [...st.customers.values()].find((c) => c.id !== exceptCustomerId && c.vehicles.some((v) => v.plate === plate));
}
function newVehicle(b, plate) {
  const reg = S.plates.find((p) => p.plate === plate);
  const modelCode = b.modelCode || (reg && reg.modelCode) || null;
  return { id: S.newId('veh'), plate, vin: b.vin || (reg ? reg.vin : ''), modelCode,
    modelName: b.modelName || modelName(modelCode) || null, name: b.name || null, photoSrc: null };
}

route('GET', '/api/customers/:id', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (c) send(res, 200, S.customerView(c));
});

route('GET', '/api/customers/:id/complete', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (c) send(res, 200, { customer: S.customerView(c), vehicles: c.vehicles.map((v) => S.vehicleView(c, v)), devices: c.devices, customerPreferences: c.preferences });
});

route('PUT', '/api/customers/:id', ({ res, params, body }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  for (const k of ['name', 'surnames', 'prefixMobilePhone', 'mobilePhone', 'fixedPhone', 'documentId', 'gender']) if (k in body) c[k] = body[k];
  for (const k of ['birthDate', 'numberOfAdultChildren', 'numberOfBabies', 'numberOfChildren']) if (typeof body[k] === 'number') c[k] = body[k];
  if (body.address) c.address = { ...S.emptyAddress(), ...body.address };
  send(res, 200, {});
});

route('GET', '/api/customers/:id/devices', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (c) send(res, 200, c.devices);
});

route('PUT', '/api/customers/:id/devices/:deviceId', ({ res, params, body }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  const dev = c.devices.find((x) => x.id === params.deviceId);
  if (!dev) return fail(res, 404, `El dispositivo ${params.deviceId} no existe.`);
  for (const k of ['system', 'model', 'innerId', 'pushServiceToken', 'version', 'build']) if (k in body) dev[k] = body[k];
  send(res, 200, {});
});

route('GET', '/api/customers/:id/vehicles', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (c) send(res, 200, c.vehicles.map((v) => S.vehicleView(c, v)));
});

route('POST', '/api/customers/:id/vehicles', ({ res, params, body }) => {
  const c = st.customers.get(params.id);
  if (!c) return refuse(res, `El cliente ${params.id} no existe.`);
  const plate = S.normPlate(body.plate);
  if (!S.plateOk(plate)) return refuse(res, `La matrícula ${body.plate || ''} no es válida.`);
  if (c.vehicles.some((v) => v.plate === plate)) return refuse(res, `Ya tienes un vehículo con la matrícula ${plate}.`);
  if (ownerOfPlate(plate, c.id)) return refuse(res, `La matrícula ${plate} ya está registrada.`);
  const v = newVehicle(body, plate);
  c.vehicles.push(v);
  if (!c.favoriteVehicleId) c.favoriteVehicleId = v.id;
  send(res, 200, S.vehicleView(c, v));
});

route('PUT', '/api/customers/:id/vehicles/:vehicleId', ({ res, params, body }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  const v = c.vehicles.find((x) => x.id === params.vehicleId);
  if (!v) return fail(res, 404, `El vehículo ${params.vehicleId} no existe.`);
  if (body.plate != null) {
    const plate = S.normPlate(body.plate);
    if (!S.plateOk(plate)) return fail(res, 400, `La matrícula ${body.plate} no es válida.`);
    if (c.vehicles.some((x) => x !== v && x.plate === plate) || ownerOfPlate(plate, c.id)) return fail(res, 409, `La matrícula ${plate} ya está registrada.`);
    v.plate = plate;
  }
  for (const k of ['vin', 'name', 'modelCode', 'modelName']) if (body[k] != null) v[k] = body[k];
  if (body.photoSrc && st.media.has(body.photoSrc)) v.photoSrc = body.photoSrc;
  send(res, 200, {});
});

route('DELETE', '/api/customers/:id/vehicles/:vehicleId', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  const i = c.vehicles.findIndex((x) => x.id === params.vehicleId);
  if (i < 0) return fail(res, 404, `El vehículo ${params.vehicleId} no existe.`);
  const [v] = c.vehicles.splice(i, 1);
  if (v.photoSrc) st.media.delete(v.photoSrc);
  if (c.favoriteVehicleId === v.id) c.favoriteVehicleId = c.vehicles.length ? c.vehicles[0].id : null;
  send(res, 204);
});

route('POST', '/api/customers/:customerId/vehicles/:vehicleId/photo', ({ res, params, parts }) => {
  const c = customerOr404(res, params.customerId);
  if (!c) return;
  const v = c.vehicles.find((x) => x.id === params.vehicleId);
  if (!v) return fail(res, 404, `El vehículo ${params.vehicleId} no existe.`);
  const file = parts.find((p) => p.name === 'file' && p.data.length);
  if (!file) return fail(res, 400, 'Falta la imagen.');
  if (v.photoSrc) st.media.delete(v.photoSrc);
  v.photoSrc = S.putMedia('vehicle', file);
  send(res, 200, S.vehicleView(c, v));
});

route('DELETE', '/api/customers/:customerId/vehicles/:vehicleId/photo', ({ res, params }) => {
  const c = customerOr404(res, params.customerId);
  if (!c) return;
  const v = c.vehicles.find((x) => x.id === params.vehicleId);
  if (!v) return fail(res, 404, `El vehículo ${params.vehicleId} no existe.`);
  if (v.photoSrc) st.media.delete(v.photoSrc);
  v.photoSrc = null;
  send(res, 204);
});

route('PUT', '/api/customers/:id/rgpd/:value', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  const value = params.value.toLowerCase();
  if (value !== 'true' && value !== 'false') return fail(res, 400, `Valor RGPD no válido: ${params.value}.`);
  c.rgpd = value === 'true';
  send(res, 200, S.customerView(c));
});

route('GET', '/api/customers/:id/profile', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (c) send(res, 200, c.preferences);
});

route('POST', '/api/customers/:id/profile', ({ res, params, body }) => {
  const c = st.customers.get(params.id);
  if (!c) return refuse(res, `El cliente ${params.id} no existe.`);
  if (!Array.isArray(body)) return refuse(res, 'Se esperaba una lista de preferencias.');
  c.preferences = body;
  send(res, 200, c.preferences);
});

route('POST', '/api/customers/:id/profile/photo', ({ res, params, parts }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  const file = parts.find((p) => p.name === 'file' && p.data.length);
  if (!file) return fail(res, 400, 'Falta la imagen.');
  if (c.photoSrc) st.media.delete(c.photoSrc);
  c.photoSrc = S.putMedia('profile', file);
  send(res, 200, {});
});

route('POST', '/api/customers/profile/favorite-vehicle', ({ res, body }) => {
  const c = st.customers.get(body.customerId);
  if (!c) return refuse(res, `El cliente ${body.customerId} no existe.`);
  if (!c.vehicles.some((v) => v.id === body.vehicleId)) return refuse(res, 'El vehículo no pertenece al cliente.');
  c.favoriteVehicleId = body.vehicleId;
  send(res, 200, S.customerView(c));
});

route('POST', '/api/customers/profile/favorite-dealer', ({ res, body }) => {
  const c = st.customers.get(body.customerId);
  if (!c) return refuse(res, `El cliente ${body.customerId} no existe.`);
  if (!dealers.has(body.dealerId)) return refuse(res, `El concesionario ${body.dealerId} no existe.`);
  c.favoriteDealerId = body.dealerId;
  send(res, 200, S.customerView(c));
});

route('GET', '/api/customers/:id/notifications', ({ res, params }) => {
  const c = customerOr404(res, params.id);
  if (!c) return;
  if (!c.notifications.length) return send(res, 200, {});
  const list = [...c.notifications].sort((a, b) => b.sent - a.sent).map((n) => ({ ...n }));
  for (const n of c.notifications) if (!n.read) n.read = Date.now(); // seen once listed
  send(res, 200, { collection: list });
});

route('GET', '/api/app/force-update/:platform/:version', ({ res, params }) => {
  const p = S.versions[params.platform.toUpperCase()];
  if (!p) return fail(res, 404, `Plataforma desconocida: ${params.platform}.`);
  const num = (v) => String(v).split('.').map((x) => parseInt(x, 10) || 0);
  const [a, b] = [num(params.version), num(p.minVersion)];
  let older = false;
  for (let i = 0; i < Math.max(a.length, b.length); i++) {
    if ((a[i] || 0) !== (b[i] || 0)) { older = (a[i] || 0) < (b[i] || 0); break; }
  }
  send(res, 200, { forceUpdate: older, updateURL: p.updateURL });
});

route('GET', '/api/vehicles/vin/:plate', ({ res, params }) => {
  const plate = S.normPlate(params.plate);
  const reg = S.plates.find((p) => p.plate === plate);
  send(res, 200, { plate, vin: reg ? reg.vin : null, found: !!reg });
});

route('GET', '/api/master/vehicle-models', ({ res }) => send(res, 200, S.models));

// ---------- media (the image loader sends no token) ----------
function sendMedia(res, key) {
  const m = st.media.get(key);
  if (!m) return fail(res, 404, `La imagen ${key} no existe.`);
  send(res, 200, m.data, m.type);
}
route('GET', '/api/media/content', ({ res, query }) => sendMedia(res, query.uri), true);
route('GET', '/api/media/app/:key', ({ res, params }) => sendMedia(res, params.key), true);
// The images the seed data names (managers, services, publications) are art that can't be had here: each is a blank placeholder.
const BLANK_IMAGE = Buffer.from('iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=', 'base64');
const seedImages = new Set([...S.serviceCatalog.map((s) => s.iconSrc),
  ...[...dealers.values()].flatMap((d) => [d.customerManager && d.customerManager.srcPhoto, ...(d.publications || []).map((p) => p.iconSrc)])]);
route('GET', '/media/:folder/:file', ({ res, params }) => {
  const name = `${params.folder}/${params.file}`;
  if (!seedImages.has(name)) return fail(res, 404, `La imagen ${name} no existe.`);
  send(res, 200, BLANK_IMAGE, 'image/png');
}, true);

// ---------- dealers ----------
route('GET', '/api/dealers', ({ res }) => send(res, 200, [...dealers.values()].map(S.dealerView)));

route('GET', '/api/dealers/:id', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (d) send(res, 200, S.dealerView(d));
});

route('GET', '/api/dealers/:id/complete', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (d) send(res, 200, { dealer: S.dealerView(d), customerManager: d.customerManager, publications: S.dealerPublications(d), services: S.dealerServices(d) });
});

// The brand's back office closes a dealer (true) or opens it again (false); the app never calls this. A closed dealer
// no longer exists for the app, while customers keep it as their favourite until they choose another.
const closedDealers = new Map();
route('PUT', '/api/dealers/:id/closed/:value', ({ res, params }) => {
  const [from, to] = params.value === 'true' ? [dealers, closedDealers] : [closedDealers, dealers];
  const d = from.get(params.id);
  if (!d) return fail(res, 404, `El concesionario ${params.id} no existe.`);
  from.delete(d.id);
  to.set(d.id, d);
  send(res, 200, S.dealerView(d));
});

route('GET', '/api/dealers/:id/customer-manager', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  if (!d.customerManager) return fail(res, 404, `El concesionario ${d.name} no tiene gestor de clientes.`);
  send(res, 200, d.customerManager);
});

route('GET', '/api/dealers/:id/services', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (d) send(res, 200, S.dealerServices(d));
});

route('GET', '/api/dealers/:id/publications', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (d) send(res, 200, S.dealerPublications(d));
});

function promosFor(d, vehicleId) {
  const now = Date.now();
  const owner = [...st.customers.values()].find((c) => c.vehicles.some((v) => v.id === vehicleId));
  const model = owner && owner.vehicles.find((v) => v.id === vehicleId).modelCode;
  return d.promos.map((p) => ({ p, view: S.promoView(d, p) }))
    .filter(({ p, view }) => view.startDate <= now && now <= view.endDate && (!p.modelCodes || p.modelCodes.includes(model)))
    .map(({ view }) => view);
}
route('GET', '/api/dealers/:id/promos', ({ res, params, query }) => {
  const d = dealerOr404(res, params.id);
  if (d) send(res, 200, promosFor(d, query.vehicleId));
});

// ---------- booking mode ----------
route('GET', '/api/booking/operations', ({ res }) => send(res, 200, S.options.operations));

route('GET', '/api/booking/dealers/:id/availability', ({ res, params, query }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  const from = Number(query.from), to = Number(query.to);
  if (!Number.isFinite(from) || !Number.isFinite(to)) return fail(res, 400, 'Las fechas from y to son obligatorias.');
  send(res, 200, d.activeSlots ? S.bookingSlots(d, from, to) : []);
});

route('POST', '/api/booking/', ({ res, body }) => {
  const d = dealers.get(body.dealerId);
  if (!d) return refuse(res, `El concesionario ${body.dealerId || ''} no existe.`);
  const from = Number(body.from) || Date.now();
  const to = Number(body.to) || from + 30 * 86400000;
  const days = new Map();
  for (const ms of d.activeSlots ? S.bookingSlots(d, from, to) : []) {
    const z = S.zoned(ms, d.timeZone);
    const day = S.zonedMs(d.timeZone, z.y, z.mo, z.d);
    if (!days.has(day)) days.set(day, []);
    days.get(day).push(ms);
  }
  send(res, 200, { availableSlots: [...days].map(([date, slots]) => ({ date, slots })), operationsAvailable: S.options.operations,
    promos: promosFor(d, body.vehicleId), timeZone: d.timeZone });
});

/** Common checks of a new appointment; returns the error text or null. */
function appointmentError(c, d, vehicleId) {
  if (!c) return 'El cliente no existe.';
  if (!d) return 'El concesionario no existe.';
  if (!c.vehicles.some((v) => v.id === vehicleId)) return 'El vehículo no pertenece al cliente.';
  if (S.activeAppointments().some((a) => a.vehicleId === vehicleId && S.appointmentTime(a) > Date.now())) return 'El vehículo ya tiene una cita tramitada.';
  return null;
}
function newAppointment(kind, c, d, body, extra) {
  const ref = kind === 'dms' ? uniqueRef(() => S.randomDigits(6)) : uniqueRef(() => 'R' + S.randomDigits(7));
  const promoIds = (body.promoIds || []).map((p) => p && p.id);
  const v = c.vehicles.find((x) => x.id === body.vehicleId);
  const a = { kind, ref, status: 'CONFIRMADA', customerId: c.id, dealerId: d.id, vehicleId: v.id, vehicleName: v.name || v.modelName,
    promos: promosFor(d, v.id).filter((p) => promoIds.includes(p.id)), images: [], created: Date.now(),
    isResponsible: body.isResponsible ?? null, comprehensiveInsurance: body.comprehensiveInsurance ?? null, ...extra };
  st.appointments.set(ref, a);
  S.notify(c.id, 'Cita previa solicitada', `Tu cita en ${d.name} para el ${S.localText(d.timeZone, S.appointmentTime(a))} ha quedado registrada.`);
  return a;
}
function uniqueRef(make) {
  let r;
  do r = make(); while (st.appointments.has(r));
  return r;
}
function cancelAppointment(a) {
  a.status = 'CANCELADA';
  const d = dealers.get(a.dealerId);
  S.notify(a.customerId, 'Cita previa cancelada', `Has cancelado tu cita en ${d.name} del ${S.localText(d.timeZone, S.appointmentTime(a))}.`);
}

route('POST', '/api/booking/confirm/:email', ({ res, params, body }) => {
  const c = st.customers.get(body.customerId);
  const d = dealers.get(body.dealerId);
  const err = appointmentError(c, d, body.vehicleId);
  if (err) return refuse(res, err);
  if (!Number.isFinite(body.slot)) return refuse(res, 'Falta la hora de la cita.');
  if (!d.activeSlots || !S.bookingSlots(d, body.slot, body.slot).includes(body.slot)) return refuse(res, 'La hora elegida ya no está disponible. Elige otra, por favor.');
  if (!body.reason || !body.reason.code) return refuse(res, 'Falta el motivo de la cita.');
  const serviceIds = [...(body.mobilityServiceCardIds || []), ...(body.prestigeServiceCardIds || [])];
  const a = newAppointment('booking', c, d, body, { slot: body.slot, deviceId: body.deviceId || null, workshopEmail: params.email,
    intervention: { code: body.reason.code, name: body.reason.description }, serviceIds });
  send(res, 200, { id: a.ref, code: a.ref, status: a.status, deviceId: a.deviceId, customerId: c.id, dealerId: d.id, vehicleId: a.vehicleId,
    slot: a.slot, reason: body.reason, promoIds: a.promos, mobilityServiceCardIds: body.mobilityServiceCardIds || [],
    prestigeServiceCardIds: body.prestigeServiceCardIds || [], isResponsible: a.isResponsible, comprehensiveInsurance: a.comprehensiveInsurance, images: a.images });
});

route('POST', '/api/booking/cancel/:email', ({ res, body }) => {
  const a = st.appointments.get(body.id);
  if (!a || a.kind !== 'booking' || a.status === 'CANCELADA') return refuse(res, 'La cita no existe o ya está cancelada.');
  if (body.customerId && body.customerId !== a.customerId) return refuse(res, 'La cita no pertenece al cliente.');
  cancelAppointment(a);
  send(res, 200, {});
});

function customerAppointments(kind, email) {
  const acc = S.accountByEmail(email);
  return S.activeAppointments().filter((a) => a.kind === kind && acc && a.customerId === acc.customerId && S.upcoming(a))
    .sort((x, y) => S.appointmentTime(x) - S.appointmentTime(y)).map(S.appointmentResponse);
}
route('GET', '/api/booking/appointments/:email', ({ res, params }) => send(res, 200, customerAppointments('booking', params.email)));

// ---------- DMS mode ----------
// The back office takes a dealer's DMS offline (true) or back online (false); the app never calls this. Without DMS the
// dealer shows no advisors or slots, and a DMS-recommended dealer takes requests for a part of a day instead (partial DMS).
const dmsOffline = new Set();
const dmsAvailable = (d) => d.advisors.length > 0 && !dmsOffline.has(d.id);
route('PUT', '/api/dms/dealers/:id/offline/:value', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  if (params.value === 'true') dmsOffline.add(d.id); else dmsOffline.delete(d.id);
  send(res, 200, { dmsAvailable: dmsAvailable(d) });
});

route('GET', '/api/dms/dealers/:id/information', ({ res, params }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  const dms = dmsAvailable(d);
  send(res, 200, { dmsAvailable: dms, assessors: dms ? [S.options.anyAdvisor, ...d.advisors] : [],
    interventions: S.options.interventions, dayMoments: S.options.dayMoments.map(({ code, name }) => ({ code, name })) });
});

route('GET', '/api/dms/dealers/:id/availability', ({ res, params, query }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  const from = Number(query.from), to = Number(query.to);
  if (!Number.isFinite(from) || !Number.isFinite(to)) return fail(res, 400, 'Las fechas from y to son obligatorias.');
  send(res, 200, d.activeSlots && !dmsOffline.has(d.id) ? S.dmsSlots(d, from, to) : []);
});

route('GET', '/api/dms/dealers/:id/assessors/:code/slots', ({ res, params, query }) => {
  const d = dealerOr404(res, params.id);
  if (!d) return;
  if (!Number.isFinite(Number(query.date))) return fail(res, 400, 'La fecha es obligatoria.');
  const z = S.zoned(Number(query.date), d.timeZone);
  const day = S.zonedMs(d.timeZone, z.y, z.mo, z.d);
  send(res, 200, d.activeSlots && !dmsOffline.has(d.id) ? S.dmsSlots(d, day, day + 86400000 - 1, params.code) : []);
});

/** A morning/afternoon request fits when the dealer opens in that moment of that date and has an advisor free for it. */
function dayMomentError(d, date, moment) {
  const m = S.options.dayMoments.find((x) => x.code === (moment && moment.code));
  if (!m) return 'El momento del día no es válido.';
  if (!Number.isFinite(date)) return 'Falta la fecha de la cita.';
  const u = new Date(date); // the app sends the picked calendar date at 00:00 as if it were UTC
  const [y, mo, dd] = [u.getUTCFullYear(), u.getUTCMonth() + 1, u.getUTCDate()];
  if (S.zonedMs(d.timeZone, y, mo, dd) <= Date.now()) return 'La fecha debe ser posterior a hoy.';
  const open = S.periods(d, y, mo, dd).some(([o, c]) => o < S.minutes(m.to) && c > S.minutes(m.from));
  if (!open) return `El concesionario no abre el ${dd}/${mo}/${y} por la ${m.name.toLowerCase()}.`;
  const same = S.activeAppointments().filter((a) => a.kind === 'dms' && a.dealerId === d.id && a.dayMoment && a.dayMoment.code === m.code
    && new Date(a.appointmentDate).toISOString().slice(0, 10) === u.toISOString().slice(0, 10));
  if (same.length >= Math.max(1, d.advisors.length)) return `No quedan huecos el ${dd}/${mo}/${y} por la ${m.name.toLowerCase()}.`;
  return null;
}

route('POST', '/api/dms/appointments', ({ res, body }) => {
  const c = st.customers.get(body.customerId);
  const d = dealers.get(body.dealerId);
  const err = appointmentError(c, d, body.vehicleId);
  if (err) return fail(res, 409, err);
  if (!d.activeSlots || !d.dmsRecommended) return fail(res, 409, 'El concesionario no admite citas por DMS.');
  if (!body.intervention || !body.intervention.code) return fail(res, 400, 'Falta la intervención.');
  let extra;
  if (body.dealerSlot) {
    const s = body.dealerSlot;
    if (!Number.isFinite(s.from)) return fail(res, 400, 'Falta la hora de la cita.');
    if (dmsOffline.has(d.id)) return fail(res, 409, 'El sistema de citas del concesionario no está disponible.');
    const free = S.dmsSlots(d, s.from, s.from, s.assessorCode).some((x) => x.assessorCode === s.assessorCode && x.from === s.from);
    if (!free) return fail(res, 409, 'El hueco elegido ya no está disponible. Elige otro, por favor.');
    const adv = d.advisors.find((x) => x.code === s.assessorCode);
    extra = { assessor: { code: adv.code, name: adv.name }, dealerSlot: { assessorCode: adv.code, from: s.from, to: s.from + d.slotMinutes * 60000 },
      appointmentDate: s.from, dayMoment: null };
  } else {
    const mErr = dayMomentError(d, body.appointmentDate, body.dayMoment);
    if (mErr) return fail(res, 409, mErr);
    const m = S.options.dayMoments.find((x) => x.code === body.dayMoment.code);
    extra = { assessor: null, dealerSlot: null, appointmentDate: body.appointmentDate, dayMoment: { code: m.code, name: m.name } };
  }
  const a = newAppointment('dms', c, d, body, { ...extra, intervention: body.intervention, serviceIds: body.serviceIds || [] });
  send(res, 200, { pinCode: a.ref, customerId: c.id, dealerId: d.id, vehicleId: a.vehicleId, assessor: a.assessor, dealerSlot: a.dealerSlot,
    intervention: a.intervention, promoIds: a.promos, serviceIds: a.serviceIds, appointmentDate: a.appointmentDate, dayMoment: a.dayMoment,
    isResponsible: a.isResponsible, comprehensiveInsurance: a.comprehensiveInsurance, images: a.images });
});

route('DELETE', '/api/dms/appointments/:pin', ({ res, params }) => {
  const a = st.appointments.get(params.pin);
  if (!a || a.kind !== 'dms' || a.status === 'CANCELADA') return fail(res, 404, `La cita ${params.pin} no existe o ya está cancelada.`);
  cancelAppointment(a);
  send(res, 204);
});

route('POST', '/api/dms/appointments/:ref', ({ res, params, parts }) => {
  const a = st.appointments.get(params.ref);
  if (!a || a.status === 'CANCELADA') return fail(res, 404, `La cita ${params.ref} no existe o está cancelada.`);
  const files = parts.filter((p) => p.filename && p.data.length);
  if (!files.length) return fail(res, 400, 'Falta la imagen.');
  for (const f of files) a.images.push({ name: f.filename, url: S.putMedia('appointment', f) });
  send(res, 200, {});
});

route('GET', '/api/dms/customers/:email/appointments', ({ res, params }) => send(res, 200, customerAppointments('dms', params.email)));

// ---------- road assistance ----------
const KMH = 40;
const distanceKm = (a, b) => {
  const r = Math.PI / 180;
  const x = Math.sin(((b.lat - a.lat) * r) / 2) ** 2 + Math.cos(a.lat * r) * Math.cos(b.lat * r) * Math.sin(((b.lon - a.lon) * r) / 2) ** 2;
  return 12742 * Math.asin(Math.sqrt(x));
};
/** Where the crane is now: it drives in a straight line from its base to the mishap. */
function assistanceView(s) {
  const left = Math.max(0, s.arrives - Date.now());
  const arrived = s.status === 'Asignado' && left === 0;
  if (arrived) s.status = 'Finalizado';
  const f = s.status === 'Cancelado' ? s.cancelledFraction : 1 - left / (s.arrives - s.created);
  const lat = s.base.lat + (s.mishap.lat - s.base.lat) * f, lon = s.base.lon + (s.mishap.lon - s.base.lon) * f;
  const desc = { Asignado: `Grúa en camino desde ${s.baseName}`, Finalizado: 'La grúa ha llegado a tu ubicación', Cancelado: 'Asistencia cancelada' }[s.status];
  return { assistanceAssignedId: s.id, status: s.status, statusDescription: desc,
    estimatedTime: s.status === 'Asignado' ? `${Math.ceil(left / 60000)} min` : '0 min',
    assistenceLocation: { address: desc, city: s.baseCity, province: '', zipCode: '', country: 'España', latitude: lat, longitude: lon } };
}

route('POST', '/api/assistance/requests', ({ res, body }) => {
  const c = st.customers.get(body.customerId);
  if (!c) return refuse(res, 'El cliente no existe');
  if (!c.vehicles.some((v) => v.id === body.vehicleId)) return refuse(res, 'El vehículo no pertenece al cliente');
  if (!body.mishap || !S.mishaps.some((m) => m.code === body.mishap.code)) return refuse(res, 'El motivo de la asistencia no es válido');
  const mishap = { lat: Number(body.mishapLatitude), lon: Number(body.mishapLongitude) };
  if (!mishap.lat && !mishap.lon) return refuse(res, 'No se ha podido obtener tu ubicación');
  if (st.assistances.some((s) => s.vehicleId === body.vehicleId && assistanceView(s).status === 'Asignado')) return refuse(res, 'Ya hay una asistencia en curso para este vehículo');
  const base = [...dealers.values()].map((d) => ({ d, km: distanceKm({ lat: d.address.latitude, lon: d.address.longitude }, mishap) }))
    .sort((x, y) => x.km - y.km)[0];
  const now = Date.now();
  const s = { id: S.newId('asi'), customerId: c.id, vehicleId: body.vehicleId, mishapCode: body.mishap.code, mishap, created: now,
    base: { lat: base.d.address.latitude, lon: base.d.address.longitude }, baseName: base.d.name, baseCity: base.d.address.city,
    arrives: now + (5 + Math.round((base.km / KMH) * 60)) * 60000, status: 'Asignado' };
  st.assistances.push(s);
  S.notify(c.id, 'Asistencia en camino', `La grúa sale de ${s.baseName}. Llegada estimada: ${assistanceView(s).estimatedTime}.`);
  send(res, 200, {});
});

route('GET', '/api/assistance/mihsaps', ({ res }) => send(res, 200, S.mishaps));

route('GET', '/api/assistance/status/:customerId/:vehicleId', ({ res, params }) => {
  const s = st.assistances.filter((x) => x.customerId === params.customerId && x.vehicleId === params.vehicleId).pop();
  if (!s) return send(res, 200, { assistanceAssignedId: null, status: 'Sin asistencia', statusDescription: 'No hay ninguna asistencia para este vehículo', estimatedTime: null, assistenceLocation: null });
  send(res, 200, assistanceView(s));
});

route('GET', '/api/assistance/:id/location', ({ res, params }) => {
  const s = st.assistances.find((x) => x.id === params.id);
  if (!s) return fail(res, 404, `La asistencia ${params.id} no existe.`);
  send(res, 200, assistanceView(s));
});

route('POST', '/api/assistance/cancel', ({ res, body }) => {
  const s = st.assistances.find((x) => x.id === body.serviceId);
  if (!s || s.customerId !== body.customerId) return refuse(res, 'La asistencia no existe');
  if (assistanceView(s).status !== 'Asignado') return refuse(res, 'La asistencia ya no está en curso');
  s.cancelledFraction = 1 - (s.arrives - Date.now()) / (s.arrives - s.created);
  s.status = 'Cancelado';
  S.notify(s.customerId, 'Asistencia cancelada', 'Has cancelado la asistencia en carretera.');
  send(res, 200, {});
});

// ---------- alerts and analytics ----------
route('GET', '/api/alerts', ({ res }) => send(res, 200, S.alerts));

for (const kind of ['viewlogs', 'errorlogs', 'eventlogs']) {
  route('POST', `/api/analytics/${kind}`, ({ res, body }) => {
    const list = st.logs[kind];
    list.push({ ...body, received: Date.now() });
    if (list.length > 1000) list.shift();
    send(res, 200, {});
  });
}

// ---------- ValviviaCam (the video service signs with a shared secret) ----------
route('POST', '/valviviacam/videos', ({ res, body }) => {
  const secret = process.env.VALVIVIACAM_SECRET || 'YOUR_AUDICAM_SECRET';
  const ts = Number(body.timestamp);
  const expected = crypto.createHash('sha1').update(secret + String(body.timestamp)).digest('hex');
  if (body.vendor_code !== expected || Math.abs(Date.now() / 1000 - ts) > 600) return send(res, 401, { data: null, error: 'Firma no válida o caducada.' });
  const plate = S.normPlate(body.vehicle_id);
  const visits = S.camSeed.filter((v) => v.plate === plate).map((v) => ({ dealer: dealers.get(v.dealerId), at: S.localDateMs(dealers.get(v.dealerId).timeZone, v.recorded), id: `seed-${plate}-${v.recorded}` }));
  for (const a of st.appointments.values()) {
    const c = st.customers.get(a.customerId);
    const v = c && c.vehicles.find((x) => x.id === a.vehicleId);
    if (v && v.plate === plate && a.status !== 'CANCELADA' && S.appointmentTime(a) < Date.now()) visits.push({ dealer: dealers.get(a.dealerId), at: S.appointmentTime(a), id: a.ref });
  }
  const data = visits.sort((x, y) => y.at - x.at).map((v) => {
    st.camVideos.set(v.id, { plate, dealer: v.dealer.name, when: S.localText(v.dealer.timeZone, v.at) });
    const pageUrl = `${S.BASE}/valviviacam/watch/${encodeURIComponent(v.id)}`;
    return { date_recorded: S.localText(v.dealer.timeZone, v.at), dealership: v.dealer.name, video_page: pageUrl, embed_video: pageUrl + '?embed=1' };
  });
  send(res, 200, { data });
});

route('GET', '/valviviacam/watch/:id', ({ res, params }) => {
  const v = st.camVideos.get(params.id);
  if (!v) return page(res, 404, 'El vídeo no existe.');
  page(res, 200, `Vídeo del vehículo ${v.plate} grabado en ${v.dealer} el ${v.when}.`);
}, true);
