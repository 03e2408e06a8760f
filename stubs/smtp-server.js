// Stand-in for the mail servers the back end sends through (Gmail, Yandex, a company's SMTP host),
// which can't be reached here. Listens on 127.0.0.1 at the port given on the command line, offers
// AUTH PLAIN, LOGIN and XOAUTH2 without STARTTLS, and prints every message it receives in full,
// with its envelope and the authenticated user.
const { SMTPServer } = require('smtp-server');

const port = Number(process.argv[2]);

const server = new SMTPServer({
    authMethods: ['PLAIN', 'LOGIN', 'XOAUTH2'],
    authOptional: true,
    allowInsecureAuth: true,
    disabledCommands: ['STARTTLS'],
    onAuth(auth, session, callback) {
        if (!auth.username || !(auth.password || auth.accessToken)) {
            return callback(new Error('Empty user or secret'));
        }
        callback(null, { user: auth.username });
    },
    onData(stream, session, callback) {
        const chunks = [];
        stream.on('data', chunk => chunks.push(chunk));
        stream.on('end', () => {
            const { mailFrom, rcptTo } = session.envelope;
            console.log(`--- message from ${mailFrom.address} to ${rcptTo.map(r => r.address).join(', ')} by ${session.user || '(no user)'}`);
            console.log(Buffer.concat(chunks).toString());
            callback();
        });
    }
});

server.listen(port, '127.0.0.1', () => console.log(`SMTP stand-in listening on 127.0.0.1:${port}`));
