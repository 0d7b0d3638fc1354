// Stand-in for an SMTP server: accepts one login, stores each message as a file.
// usage: node server.js <port> <folder> <user> <password>
'use strict';
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');
const [port, folder, user, password] = process.argv.slice(2);
fs.mkdirSync(folder, { recursive: true });
let n = 0;
new SMTPServer({
  disabledCommands: ['STARTTLS'],
  allowInsecureAuth: true,
  onAuth(auth, session, cb) {
    if (auth.username === user && auth.password === password) return cb(null, { user });
    cb(new Error('Invalid username or password'));
  },
  onData(stream, session, cb) {
    const chunks = [];
    stream.on('data', c => chunks.push(c));
    stream.on('end', () => {
      fs.writeFileSync(path.join(folder, `${Date.now()}-${++n}.eml`), Buffer.concat(chunks));
      cb();
    });
  }
}).listen(Number(port), '127.0.0.1');
