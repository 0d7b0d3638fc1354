// Stand-in for a MongoDB server (wire protocol, data in memory), for local runs and tests.
'use strict';
const net = require('net');
const { BSON, Decimal128, Long, ObjectId } = require('bson');
const mingo = require('mingo');
const { isEqual, cloneDeep, setValue } = require('mingo/util');

const AGG = { processingMode: mingo.ProcessingMode.CLONE_INPUT };
const ID_INDEX = { v: 2, key: { _id: 1 }, name: '_id_' };
const dbs = new Map(), cursors = new Map();
let nextCursor = 1, nextConn = 1;

const plain = v => v !== null && typeof v === 'object' && !Array.isArray(v) && !v._bsontype && !(v instanceof Date) && !(v instanceof RegExp);
const mapObj = (v, f) => Object.fromEntries(Object.entries(v).map(([k, x]) => [k, f(x)]));
// incoming: Decimal128/Long/Double become JS numbers so that mingo can compare and sum them
const toJs = v => Array.isArray(v) ? v.map(toJs)
  : v && ['Decimal128', 'Long', 'Double', 'Int32'].includes(v._bsontype) ? Number(v.toString())
  : plain(v) ? mapObj(v, toJs) : v;
// outgoing: integers as Int32/Int64, other finite numbers as Decimal128
const toBson = v => typeof v === 'number'
  ? (!Number.isFinite(v) || (Number.isInteger(v) && Math.abs(v) < 2 ** 31) ? v
    : Number.isInteger(v) ? Long.fromNumber(v) : Decimal128.fromString(String(+v.toPrecision(15))))
  : Array.isArray(v) ? v.map(toBson) : plain(v) ? mapObj(v, toBson) : v;

function coll(db, name, make) {
  if (!dbs.has(db)) { if (!make) return { docs: [], indexes: [] }; dbs.set(db, new Map()); }
  const d = dbs.get(db);
  if (!d.has(name)) { if (!make) return { docs: [], indexes: [] }; d.set(name, { docs: [], indexes: [ID_INDEX] }); }
  return d.get(name);
}
const fail = (code, errmsg) => Object.assign(new Error(errmsg), { code });

function batch(ns, docs, size, first, single, id = 0) {
  const b = docs.splice(0, size > 0 ? size : first ? 101 : docs.length);
  if (docs.length && !single) { id ||= nextCursor++; cursors.set(id, { ns, docs }); } else { cursors.delete(id); id = 0; }
  return { cursor: { [first ? 'firstBatch' : 'nextBatch']: b, id: Long.fromNumber(id), ns }, ok: 1 };
}

// applies an update (replacement, operators or pipeline) to d[i]; true when the document changed
function apply(d, i, u, arrayFilters, inserting) {
  const old = d[i];
  if (Array.isArray(u)) d[i] = mingo.aggregate([old], u, AGG)[0];
  else if (!Object.keys(u).some(k => k[0] === '$')) d[i] = { _id: old._id, ...u };
  else {
    const { $setOnInsert, ...m } = u, x = cloneDeep(old);
    if (inserting && $setOnInsert) m.$set = { ...m.$set, ...$setOnInsert };
    mingo.update(x, m, arrayFilters);
    d[i] = x;
  }
  return !isEqual(old, d[i]);
}

function upsert(d, q, u, arrayFilters) {
  const seed = {};
  for (const [k, v] of Object.entries(q || {})) if (k[0] !== '$' && !(plain(v) && Object.keys(v).some(x => x[0] === '$'))) setValue(seed, k, v);
  const i = d.push(seed) - 1;
  apply(d, i, u, arrayFilters, true);
  const { _id = new ObjectId(), ...rest } = d[i];
  d[i] = { _id, ...rest };
  return i;
}

const hello = () => ({
  helloOk: true, ismaster: true, isWritablePrimary: true, maxBsonObjectSize: 16777216, maxMessageSizeBytes: 48000000,
  maxWriteBatchSize: 100000, localTime: new Date(), connectionId: nextConn++, minWireVersion: 0, maxWireVersion: 17, readOnly: false, ok: 1,
});

const commands = {
  hello, ismaster: hello, isMaster: hello,
  ping: () => ({ ok: 1 }),
  buildInfo: () => ({ version: '6.0.0', versionArray: [6, 0, 0, 0], maxBsonObjectSize: 16777216, ok: 1 }),
  getLastError: () => ({ n: 0, err: null, ok: 1 }),
  endSessions: () => ({ ok: 1 }),
  listDatabases: () => ({ databases: [...dbs.keys()].map(name => ({ name, sizeOnDisk: 0, empty: false })), totalSize: 0, ok: 1 }),
  find(c, db, ns) {
    const cur = mingo.find(coll(db, c.find).docs, c.filter || {}, c.projection && Object.keys(c.projection).length ? c.projection : undefined);
    if (c.sort) cur.sort(c.sort);
    if (c.skip) cur.skip(c.skip);
    if (c.limit) cur.limit(Math.abs(c.limit));
    return batch(ns, cur.all(), c.batchSize, true, c.singleBatch || c.limit < 0);
  },
  aggregate(c, db, ns) {
    return batch(ns, mingo.aggregate(coll(db, c.aggregate).docs, c.pipeline, AGG), c.cursor && c.cursor.batchSize, true);
  },
  getMore(c) {
    const cur = cursors.get(c.getMore);
    if (!cur) throw fail(43, `cursor id ${c.getMore} not found`);
    return batch(cur.ns, cur.docs, c.batchSize, false, false, c.getMore);
  },
  killCursors(c) {
    c.cursors.forEach(id => cursors.delete(id));
    return { cursorsKilled: c.cursors, cursorsNotFound: [], cursorsAlive: [], cursorsUnknown: [], ok: 1 };
  },
  count(c, db) {
    const n = mingo.find(coll(db, c.count).docs, c.query || {}).all().length - (c.skip || 0);
    return { n: Math.max(0, c.limit ? Math.min(n, Math.abs(c.limit)) : n), ok: 1 };
  },
  distinct(c, db) {
    const p = [{ $match: c.query || {} }, { $unwind: '$' + c.key }, { $group: { _id: '$' + c.key } }];
    return { values: mingo.aggregate(coll(db, c.distinct).docs, p, AGG).map(x => x._id), ok: 1 };
  },
  insert(c, db) {
    const d = coll(db, c.insert, true).docs, writeErrors = [];
    let n = 0;
    for (const [index, doc] of c.documents.entries()) {
      const { _id = new ObjectId(), ...rest } = doc;
      if (d.some(x => isEqual(x._id, _id))) {
        writeErrors.push({ index, code: 11000, errmsg: `E11000 duplicate key error collection: ${db}.${c.insert} index: _id_` });
        if (c.ordered !== false) break;
      } else { d.push({ _id, ...rest }); n++; }
    }
    return { n, ...(writeErrors.length && { writeErrors }), ok: 1 };
  },
  update(c, db) {
    const d = coll(db, c.update, true).docs, upserted = [];
    let n = 0, nModified = 0;
    c.updates.forEach((u, index) => {
      const q = new mingo.Query(u.q || {});
      let hit = false;
      for (let i = 0; i < d.length && (u.multi || !hit); i++) {
        if (q.test(d[i])) { hit = true; n++; if (apply(d, i, u.u, u.arrayFilters)) nModified++; }
      }
      if (!hit && u.upsert) { n++; upserted.push({ index, _id: d[upsert(d, u.q, u.u, u.arrayFilters)]._id }); }
    });
    return { n, nModified, ...(upserted.length && { upserted }), ok: 1 };
  },
  delete(c, db) {
    const d = coll(db, c.delete, true).docs;
    let n = 0;
    for (const del of c.deletes) {
      const q = new mingo.Query(del.q || {});
      for (let i = 0, k = 0; i < d.length && !(del.limit && k >= del.limit);) {
        if (q.test(d[i])) { d.splice(i, 1); n++; k++; } else i++;
      }
    }
    return { n, ok: 1 };
  },
  findAndModify(c, db) {
    const d = coll(db, c.findAndModify, true).docs, cur = mingo.find(d, c.query || {});
    if (c.sort) cur.sort(c.sort);
    let i = cur.hasNext() ? d.indexOf(cur.next()) : -1, value = null, le = { n: 0, updatedExisting: false };
    if (i >= 0 && c.remove) { value = d.splice(i, 1)[0]; le.n = 1; }
    else if (i >= 0) { value = d[i]; apply(d, i, c.update, c.arrayFilters); le = { n: 1, updatedExisting: true }; if (c.new) value = d[i]; }
    else if (c.upsert && !c.remove) { i = upsert(d, c.query, c.update, c.arrayFilters); le = { n: 1, updatedExisting: false, upserted: d[i]._id }; if (c.new) value = d[i]; }
    if (value && c.fields && Object.keys(c.fields).length) value = mingo.find([value], {}, c.fields).next();
    return { lastErrorObject: le, value, ok: 1 };
  },
  create(c, db) { coll(db, c.create, true); return { ok: 1 }; },
  drop(c, db) { const d = dbs.get(db); if (d) d.delete(c.drop); return { ns: `${db}.${c.drop}`, nIndexesWas: 1, ok: 1 }; },
  dropDatabase(c, db) { dbs.delete(db); return { dropped: db, ok: 1 }; },
  createIndexes(c, db) {
    const made = !(dbs.has(db) && dbs.get(db).has(c.createIndexes)), ix = coll(db, c.createIndexes, true).indexes, before = ix.length;
    for (const spec of c.indexes) if (!ix.some(x => x.name === spec.name)) ix.push({ v: 2, ...spec });
    return { createdCollectionAutomatically: made, numIndexesBefore: before, numIndexesAfter: ix.length, ok: 1 };
  },
  listIndexes(c, db) {
    const { indexes } = coll(db, c.listIndexes);
    if (!indexes.length) throw fail(26, `ns does not exist: ${db}.${c.listIndexes}`);
    return batch(`${db}.${c.listIndexes}`, [...indexes], c.cursor && c.cursor.batchSize, true);
  },
  listCollections(c, db) {
    const list = [...(dbs.get(db) || new Map()).keys()].map(name => ({ name, type: 'collection', options: {}, info: { readOnly: false }, idIndex: ID_INDEX }));
    return batch(`${db}.$cmd.listCollections`, mingo.find(list, c.filter || {}).all(), c.cursor && c.cursor.batchSize, true);
  },
};

function run(cmd) {
  const name = Object.keys(cmd)[0], db = cmd.$db || 'admin';
  try {
    const f = Object.hasOwn(commands, name) && commands[name];
    if (!f) return { ok: 0, errmsg: `no such command: '${name}'`, code: 59, codeName: 'CommandNotFound' };
    return f(cmd, db, `${db}.${cmd[name]}`);
  } catch (e) {
    return { ok: 0, errmsg: String(e.message), code: e.code || 8 };
  }
}

const doc = buf => toJs(BSON.deserialize(buf));
const cstr = (msg, pos) => { const end = msg.indexOf(0, pos); return [msg.toString('utf8', pos, end), end + 1]; };

function reply(requestId, opCode, head, body) {
  const b = BSON.serialize(toBson(body)), h = Buffer.alloc(16);
  h.writeInt32LE(16 + head.length + b.length, 0);
  h.writeInt32LE(requestId, 8);
  h.writeInt32LE(opCode, 12);
  return Buffer.concat([h, head, b]);
}

function handle(msg) {
  const requestId = msg.readInt32LE(4), opCode = msg.readInt32LE(12);
  if (opCode === 2004) { // OP_QUERY, only for the handshake on admin.$cmd
    const [ns, p] = cstr(msg, 20), q = doc(msg.subarray(p + 8));
    const cmd = q.$query || q, head = Buffer.alloc(20);
    head.writeInt32LE(1, 16);
    return reply(requestId, 1, head, run({ ...cmd, $db: ns.split('.')[0] }));
  }
  if (opCode !== 2013) return null;
  const flags = msg.readUInt32LE(16), end = msg.length - (flags & 1 ? 4 : 0);
  let body = {}, pos = 20;
  while (pos < end) {
    const kind = msg[pos++], size = msg.readInt32LE(pos);
    if (kind === 0) body = { ...doc(msg.subarray(pos, pos + size)), ...body };
    else {
      let [id, p] = cstr(msg, pos + 4);
      const docs = [];
      while (p < pos + size) { const n = msg.readInt32LE(p); docs.push(doc(msg.subarray(p, p + n))); p += n; }
      body[id] = docs;
    }
    pos += size;
  }
  const res = run(body);
  return flags & 2 ? null : reply(requestId, 2013, Buffer.alloc(5), res);
}

const server = net.createServer(sock => {
  let buf = Buffer.alloc(0);
  sock.on('data', data => {
    buf = Buffer.concat([buf, data]);
    while (buf.length >= 4 && buf.length >= buf.readInt32LE(0)) {
      const len = buf.readInt32LE(0), out = handle(buf.subarray(0, len));
      buf = buf.subarray(len);
      if (out) sock.write(out);
    }
  });
  sock.on('error', () => {});
});
server.listen(+process.argv[2] || 27017, '127.0.0.1', () => console.log(`mongod stand-in listening on 127.0.0.1:${server.address().port}`));
for (const s of ['SIGTERM', 'SIGINT']) process.on(s, () => process.exit(0));
