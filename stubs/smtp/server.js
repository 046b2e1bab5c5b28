// Stand-in SMTP server for MailMsgHelp's error reports, in place of the real mail provider.
// Listens on 127.0.0.1, offers STARTTLS with a certificate made at start, accepts any login and
// writes each message it receives, whole, to a file in the given folder. A login is only taken
// after STARTTLS and is needed before a message, so a stored message shows both happened.
// Usage: node server.js <port> <folder>
const { SMTPServer } = require("smtp-server");
const { execFileSync } = require("child_process");
const fs = require("fs");
const os = require("os");
const path = require("path");

const [port, folder] = process.argv.slice(2);
const keys = fs.mkdtempSync(path.join(os.tmpdir(), "smtp-"));
execFileSync("openssl", ["req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1", "-subj", "/CN=localhost",
  "-keyout", path.join(keys, "key.pem"), "-out", path.join(keys, "cert.pem")], { stdio: "ignore" });
fs.mkdirSync(folder, { recursive: true });
let received = 0;

const server = new SMTPServer({
  key: fs.readFileSync(path.join(keys, "key.pem")),
  cert: fs.readFileSync(path.join(keys, "cert.pem")),
  // Mono's SmtpClient speaks TLS 1.0 only.
  minVersion: "TLSv1",
  ciphers: "DEFAULT@SECLEVEL=0",
  onAuth(auth, session, callback) {
    callback(null, { user: auth.username });
  },
  onData(stream, session, callback) {
    const file = path.join(folder, `${Date.now()}-${++received}.eml`);
    const out = fs.createWriteStream(file);
    out.on("finish", () => callback());
    stream.pipe(out);
  },
});
server.listen(Number(port), "127.0.0.1", () => console.log(`listening on 127.0.0.1:${port}`));
