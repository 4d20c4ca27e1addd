# The tests' FTP server: Debian's pyftpdlib on 127.0.0.1, one user with write rights on one folder.
# SIZE is answered in ASCII mode too: Mono's FtpWebRequest asks SIZE (FTPManager.GetFileSize) without sending TYPE I.
# Usage: python3 ftpserver.py PORT FOLDER USER PASSWORD
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        current, self._current_type = self._current_type, 'i'
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = current


port, folder, user, password = sys.argv[1:5]
Handler.authorizer = DummyAuthorizer()
Handler.authorizer.add_user(user, password, folder, perm='elradfmw')
FTPServer(('127.0.0.1', int(port)), Handler).serve_forever()
