// Stands in for the product's REST backend and chat server (no real backend can be had here): state in memory, seed data, mails, dates and availability.
'use strict';
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');

const PORT = Number(process.env.PORT || 5080);
const BASE = `http://127.0.0.1:${PORT}`;
const OUTBOX = process.env.OUTBOX || path.join(__dirname, 'outbox.log');
const TOKEN_TTL = Number(process.env.TOKEN_TTL || 3600);

const seed = (name) => JSON.parse(fs.readFileSync(path.join(__dirname, 'data', name + '.json'), 'utf8'));
const dealerSeed = seed('dealers').dealers;
const serviceCatalog = seed('services').services;
const models = seed('vehicle-models').models;
const plates = seed('plates').plates;
const mishaps = seed('mishaps').mishaps;
const alerts = seed('alerts').alerts;
const options = seed('appointment-options');
const versions = seed('app-versions').platforms;
const camSeed = seed('valviviacam').videos;

const st = {
  tokens: new Map(),        // access token -> expiry (ms)
  accounts: new Map(),      // account id -> account
  links: new Map(),         // mail link token -> { kind, accountId, email, expires }
  customers: new Map(),     // customer id -> customer (wire shape) plus hidden lists
  media: new Map(),         // media key -> { type, data }
  appointments: new Map(),  // booking id or DMS pin -> appointment
  assistances: [],
  rooms: new Map(),         // room name -> { id, room, customerId, dealerId, messages, reads }
  userActivity: new Map(),  // chat user id -> { id, name, lastSeen }
  camVideos: new Map(),     // ValviviaCam video id -> what it shows
  logs: { viewlogs: [], errorlogs: [], eventlogs: [] },
};
const dealers = new Map(dealerSeed.map((d) => [d.id, d]));
let seq = 0;
const newId = (prefix) => `${prefix}-${++seq}`;
const randomDigits = (n) => String(crypto.randomInt(10 ** (n - 1), 10 ** n));

// ---------- tokens and passwords ----------
function issueToken() {
  const token = crypto.randomBytes(24).toString('hex');
  const expires = Date.now() + TOKEN_TTL * 1000;
  for (const [t, e] of st.tokens) if (e <= Date.now()) st.tokens.delete(t);
  st.tokens.set(token, expires);
  return { accessToken: token, expiresIn: Math.floor(expires / 1000), tokenType: 'bearer' };
}
function tokenValid(token) {
  const exp = token && st.tokens.get(token);
  if (!exp) return false;
  if (exp <= Date.now()) { st.tokens.delete(token); return false; }
  return true;
}
function hashPassword(pw, salt = crypto.randomBytes(8).toString('hex')) {
  return salt + ':' + crypto.scryptSync(String(pw), salt, 32).toString('hex');
}
function passwordMatches(pw, stored) {
  const [salt] = stored.split(':');
  return crypto.timingSafeEqual(Buffer.from(hashPassword(pw, salt)), Buffer.from(stored));
}

// ---------- mails to the outbox ----------
function mail(to, subject, text, kind, accountId, extra = {}) {
  const token = crypto.randomBytes(16).toString('hex');
  const days = kind === 'activate' ? 7 : 1;
  st.links.set(token, { kind, accountId, expires: Date.now() + days * 86400000, ...extra });
  const link = `${BASE}${LINK_PATHS[kind]}?token=${token}`;
  const entry = `=== ${new Date().toISOString()}\nPara: ${to}\nAsunto: ${subject}\n\n${text}\n${link}\n\n`;
  fs.appendFileSync(OUTBOX, entry, 'utf8');
  return link;
}
const LINK_PATHS = {
  activate: '/api/registration/activate',
  restore: '/api/registration/credentials/restore',
  email: '/api/customers/email/confirm',
};
function sendActivation(acc) {
  mail(acc.email, 'Activa tu cuenta Valvivia', 'Hola,\n\ngracias por registrarte. Para activar tu cuenta abre este enlace:', 'activate', acc.id);
}

// ---------- lookups and wire shapes ----------
const emailOk = (e) => typeof e === 'string' && /^[^@\s]+@[^@\s]+\.[^@\s]+$/.test(e);
const sameEmail = (a, b) => String(a || '').trim().toLowerCase() === String(b || '').trim().toLowerCase();
const accountByEmail = (e) => [...st.accounts.values()].find((a) => sameEmail(a.email, e));
const accountByCustomer = (cid) => [...st.accounts.values()].find((a) => a.customerId === cid);
const normPlate = (p) => String(p || '').toUpperCase().replace(/[\s-]/g, '');
const plateOk = (p) => p.length === 7 && (/^[A-Z]{1,2}\d{4}[A-Z]{0,2}$/.test(p) || /^\d{4}[A-Z]{3}$/.test(p));
const emptyAddress = () => ({ address: '', city: '', province: '', zipCode: '', country: '', latitude: 0, longitude: 0 });

const CUSTOMER_FIELDS = ['id', 'name', 'surnames', 'email', 'prefixMobilePhone', 'mobilePhone', 'fixedPhone', 'documentId',
  'gender', 'birthDate', 'photoSrc', 'rgpd', 'favoriteDealerId', 'favoriteVehicleId', 'numberOfAdultChildren',
  'numberOfBabies', 'numberOfChildren', 'address'];
function customerView(c) {
  const out = {};
  for (const k of CUSTOMER_FIELDS) out[k] = c[k];
  return out;
}
function vehicleView(c, v) {
  return { id: v.id, modelCode: v.modelCode, modelName: v.modelName, name: v.name, plate: v.plate, vin: v.vin,
    photoSrc: v.photoSrc, isFavorite: c.favoriteVehicleId === v.id };
}
function dealerView(d) {
  return { id: d.id, name: d.name, code: d.code, kvps: d.kvps, phone: d.phone, dmsRecommended: d.dmsRecommended,
    activeSlots: d.activeSlots, address: d.address, schedule: d.schedule, customerManager: d.customerManager };
}
const dealerServices = (d) => d.services.map((sid, i) => ({ cardId: `${d.id}-card-${i + 1}`, ...serviceCatalog.find((s) => s.serviceId === sid) }));
function dealerPublications(d) {
  // A day without a time: midnight UTC of that date, the day the app reads back from the instant.
  return d.publications.map((p) => ({ ...p, publicationDate: Date.parse(p.publicationDate) }));
}
function promoView(d, p) {
  const { modelCodes, ...rest } = p;
  return { ...rest, startDate: localDateMs(d.timeZone, p.startDate), endDate: localDateMs(d.timeZone, p.endDate) + 86400000 - 1 };
}
function notify(customerId, title, body) {
  const c = st.customers.get(customerId);
  if (c) c.notifications.push({ id: newId('not'), title, body, read: 0, sent: Date.now() });
}

// ---------- dates in a dealer's time zone ----------
const fmts = {};
function zoned(ms, tz) {
  fmts[tz] = fmts[tz] || new Intl.DateTimeFormat('en-US', { timeZone: tz, hourCycle: 'h23', year: 'numeric',
    month: 'numeric', day: 'numeric', hour: 'numeric', minute: 'numeric' });
  const p = Object.fromEntries(fmts[tz].formatToParts(new Date(ms)).map((x) => [x.type, x.value]));
  return { y: +p.year, mo: +p.month, d: +p.day, h: +p.hour, mi: +p.minute };
}
function zonedMs(tz, y, mo, d, h = 0, mi = 0) {
  const want = Date.UTC(y, mo - 1, d, h, mi);
  let ms = want;
  for (let i = 0; i < 2; i++) {
    const z = zoned(ms, tz);
    ms += want - Date.UTC(z.y, z.mo - 1, z.d, z.h, z.mi);
  }
  return ms;
}
function localDateMs(tz, text) { // "2025-03-10" or "2025-03-10T16:30"
  const [date, time = '00:00'] = text.split('T');
  const [y, mo, d] = date.split('-').map(Number);
  const [h, mi] = time.split(':').map(Number);
  return zonedMs(tz, y, mo, d, h, mi);
}
function localText(tz, ms) {
  const z = zoned(ms, tz);
  const two = (n) => String(n).padStart(2, '0');
  return `${two(z.d)}/${two(z.mo)}/${z.y} ${two(z.h)}:${two(z.mi)}`;
}
const DAYS = ['SUNDAY', 'MONDAY', 'TUESDAY', 'WEDNESDAY', 'THURSDAY', 'FRIDAY', 'SATURDAY'];
const dayNo = (name) => (DAYS.indexOf(name) + 6) % 7; // Monday 0 .. Sunday 6
const minutes = (hhmm) => { const [h, m] = hhmm.split(':').map(Number); return h * 60 + m; };

/** Opening periods of a dealer on one local date, as minute ranges. */
function periods(d, y, mo, day) {
  const wd = (new Date(Date.UTC(y, mo - 1, day)).getUTCDay() + 6) % 7;
  return d.schedule.filter((s) => dayNo(s.from) <= wd && wd <= dayNo(s.to))
    .map((s) => [minutes(s.openning), minutes(s.closing)]);
}
/** Every slot start (ms) of a dealer between two instants, one per slotMinutes inside the opening periods. */
function slotStarts(d, from, to) {
  const out = [];
  const step = d.slotMinutes;
  const start = zoned(Math.max(from, Date.now()), d.timeZone);
  for (let i = 0; i < 400; i++) {
    const day = new Date(Date.UTC(start.y, start.mo - 1, start.d + i));
    const [y, mo, dd] = [day.getUTCFullYear(), day.getUTCMonth() + 1, day.getUTCDate()];
    if (zonedMs(d.timeZone, y, mo, dd) > to) break;
    for (const [open, close] of periods(d, y, mo, dd)) {
      for (let m = open; m + step <= close; m += step) {
        const ms = zonedMs(d.timeZone, y, mo, dd, Math.floor(m / 60), m % 60);
        if (ms > Date.now() && ms >= from && ms <= to) out.push(ms);
      }
    }
  }
  return out;
}

// ---------- appointments ----------
const activeAppointments = () => [...st.appointments.values()].filter((a) => a.status !== 'CANCELADA');
const appointmentTime = (a) => (a.kind === 'booking' ? a.slot : a.dealerSlot ? a.dealerSlot.from : a.appointmentDate);
const upcoming = (a) => appointmentTime(a) + 86400000 > Date.now();

function bookingSlots(d, from, to) {
  const taken = activeAppointments().filter((a) => a.kind === 'booking' && a.dealerId === d.id);
  return slotStarts(d, from, to).filter((ms) => taken.filter((a) => a.slot === ms).length < d.bookingBays);
}
function dmsSlots(d, from, to, assessorCode) {
  const taken = activeAppointments().filter((a) => a.kind === 'dms' && a.dealerId === d.id && a.dealerSlot);
  const out = [];
  const starts = slotStarts(d, from, to);
  for (const adv of d.advisors) {
    if (assessorCode && !assessorCode.toLowerCase().includes('undefined') && adv.code !== assessorCode) continue;
    for (const ms of starts) {
      if (!taken.some((a) => a.dealerSlot.assessorCode === adv.code && a.dealerSlot.from === ms)) {
        out.push({ assessorCode: adv.code, from: ms, to: ms + d.slotMinutes * 60000 });
      }
    }
  }
  return out.sort((a, b) => a.from - b.from);
}

/** The shape both appointment lists answer with. */
function appointmentResponse(a) {
  const d = dealers.get(a.dealerId);
  const c = st.customers.get(a.customerId);
  const v = c && c.vehicles.find((x) => x.id === a.vehicleId);
  const services = dealerServices(d).filter((s) => a.serviceIds.includes(s.serviceId))
    .map((s) => ({ serviceId: s.serviceId, iconSrc: s.iconSrc, name: s.name, description: s.description, type: s.type }));
  const strip = (list) => list.map(({ type, ...s }) => s);
  return {
    pincode: a.ref,
    appointmentDate: a.kind === 'booking' ? a.slot : a.appointmentDate,
    customerTo: c ? customerView(c) : { id: a.customerId },
    dealerTo: dealerView(d),
    vehicleTo: v ? vehicleView(c, v) : { id: a.vehicleId, name: a.vehicleName },
    interventionTO: a.intervention,
    assesorTo: a.assessor || null,
    dayMomentTo: a.dayMoment || null,
    dealerSlot: a.dealerSlot || null,
    promoIds: a.promos,
    servicesMobility: strip(services.filter((s) => s.type === 'MOBILITY')),
    servicesPrestige: strip(services.filter((s) => s.type === 'PRESTIGE')),
    images: a.images,
    isResponsible: a.isResponsible,
    comprehensiveInsurance: a.comprehensiveInsurance,
  };
}

// ---------- media ----------
function putMedia(prefix, part) {
  const ext = /\.png$/i.test(part.filename || '') ? 'png' : 'jpg';
  const key = `${prefix}-${crypto.randomBytes(6).toString('hex')}.${ext}`;
  st.media.set(key, { type: part.type || 'image/jpeg', data: part.data });
  return key;
}

module.exports = {
  PORT, BASE, OUTBOX, st, dealers, serviceCatalog, models, plates, mishaps, alerts, options, versions, camSeed,
  newId, randomDigits, issueToken, tokenValid, hashPassword, passwordMatches, mail, sendActivation,
  emailOk, sameEmail, accountByEmail, accountByCustomer, normPlate, plateOk, emptyAddress,
  customerView, vehicleView, dealerView, dealerServices, dealerPublications, promoView, notify,
  zoned, zonedMs, localDateMs, localText, periods, minutes, slotStarts, bookingSlots, dmsSlots,
  activeAppointments, appointmentTime, upcoming, appointmentResponse, putMedia,
};
