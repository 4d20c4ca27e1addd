# The tests' SMTP server with STARTTLS and AUTH: Debian's python3-aiosmtpd on 127.0.0.1, one user, a self-signed
# certificate made with openssl (FOLDER/cert.pem), the mails kept as a maildir in FOLDER/mail. Mails and AUTH only after
# STARTTLS; AUTH after HELO too, as the program's credential check greets with HELO. TLS 1.0 is taken, which Mono's
# SmtpClient offers.
# Usage: python3 smtpserver.py PORT FOLDER USER PASSWORD
import asyncio
import os
import ssl
import subprocess
import sys
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import SMTP, AuthResult

port, folder, user, password = sys.argv[1:5]
cert, key = os.path.join(folder, 'cert.pem'), os.path.join(folder, 'key.pem')
subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '1', '-subj', '/CN=127.0.0.1',
                '-keyout', key, '-out', cert], check=True, capture_output=True)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers('DEFAULT:@SECLEVEL=0')
context.load_cert_chain(cert, key)


def authenticator(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=auth_data.login.decode() == user and auth_data.password.decode() == password, handled=False)


class Server(SMTP):
    async def smtp_HELO(self, hostname):
        await super().smtp_HELO(hostname)
        self.session.extended_smtp = True


loop = asyncio.new_event_loop()
asyncio.set_event_loop(loop)
loop.run_until_complete(loop.create_server(
    lambda: Server(Mailbox(os.path.join(folder, 'mail')), tls_context=context, require_starttls=True,
                   authenticator=authenticator, auth_require_tls=True, loop=loop),
    '127.0.0.1', int(port)))
loop.run_forever()
