#!/usr/bin/env python3
"""Stand-in for the product's HTTPS servers, reached as the programs' HTTP proxy.

How it is reached: Mono sends every request through http_proxy (http://127.0.0.1:PORT), HTTPS as
CONNECT host:443. The stand-in answers the CONNECT, ends TLS itself with a certificate for the host
signed by its own CA (DATA/ca/ca.pem, trusted for Mono with `cert-sync --user`), and serves the
request inside. No URL in the code or the settings changes, and nothing leaves the machine.

What it keeps, for runs and tests to read (DATA is the folder given with --data):
  DATA/received/NNNN-<endpoint>.json   one per request: method, host, path, headers, body
  DATA/received/files/<name>           each file uploaded in a multipart body
How it is told to fail: a line "<endpoint>" or "<endpoint> <status>" in DATA/fail makes that
endpoint answer the status (500 when none is given) until the line is removed.

Endpoints (name: method path, on any of the product's hosts):
  telemetry: PUT /telemetry        JSON body and X-Mivolin-Mids/Tids/Keys headers; 401 without the
                                   headers, 400 for a body that is not a JSON object
  logupload: POST /logupload       multipart/form-data with one zip file; 400 otherwise
The release: DATA/release holds the latest version (for example 1.0.1); an empty or missing file
means nothing is released. The update management server withholds it from each ttaId listed in
DATA/withheld, one a line. While DATA/broken exists, every installer served is empty.
  version: GET /MivolinTerminalAdapter/version.txt    the latest version as text; 404 when none
  updatepage: GET /update_success*.html               the updater's connectivity check page
  failurepage: GET /update_failure*.html              where a failed connectivity check is told
  installer: GET integrationdownloads.example/MivolinTerminalAdapter/<version>/<msi>
                                   the latest version's Installer(MivolinTerminalAdapter).msi or
                                   Installer(MivolinUpdateManagement).msi; 404 otherwise
Update management (each needs the auth headers, 401 without):
  release: GET /release?ttaId=ID   200 with headers Location (the MSI) and ReleaseName
                                   (TTA-<version>); 404 when nothing is released to the ttaId
  releasemsi: GET /releases/<version>/Installer(MivolinTerminalAdapter).msi
  umtelemetry: POST /telemetry     the updater's telemetry as a form
  deploymentinfo: POST /deploymentInfo      form ttaId, releaseName, installerExitCode
  msidownloadfailed: POST /msiDownloadFailed  form ttaId, releaseName, httpStatus, downloadUrl
  failure: POST /tta_update_management_failure.html   error details in headers
"""
import argparse
import email.parser
import email.policy
import io
import itertools
import json
import os
import re
import ssl
import subprocess
import sys
import tempfile
import threading
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

DATA = None
COUNTER = itertools.count(1)
LOCK = threading.Lock()
CONTEXTS = {}


def make_ca(folder):
    """Creates the CA once; later starts reuse it. Each CA's name is its own, since Mono's trust
    store files certificates by their subject."""
    os.makedirs(folder, exist_ok=True)
    key, pem = os.path.join(folder, 'ca.key'), os.path.join(folder, 'ca.pem')
    if not os.path.exists(pem):
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '3650',
                        '-keyout', key, '-out', pem, '-subj', '/CN=Mivolin stand-in CA ' + os.urandom(4).hex()],
                       check=True, capture_output=True)
    return key, pem


def context_for(host):
    """A TLS server context with a certificate for host, signed by the stand-in CA."""
    with LOCK:
        if host in CONTEXTS:
            return CONTEXTS[host]
        folder = os.path.join(DATA, 'ca')
        ca_key, ca_pem = make_ca(folder)
        key, csr, crt = (os.path.join(folder, host + ext) for ext in ('.key', '.csr', '.crt'))
        if not os.path.exists(crt):
            subprocess.run(['openssl', 'req', '-new', '-newkey', 'rsa:2048', '-nodes', '-keyout', key,
                            '-out', csr, '-subj', '/CN=' + host], check=True, capture_output=True)
            with tempfile.NamedTemporaryFile('w', suffix='.ext', delete=False) as ext:
                ext.write('subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\n' % host)
            subprocess.run(['openssl', 'x509', '-req', '-in', csr, '-CA', ca_pem, '-CAkey', ca_key,
                            '-CAcreateserial', '-days', '825', '-sha256', '-out', crt, '-extfile', ext.name],
                           check=True, capture_output=True)
            os.unlink(ext.name)
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(crt, key)
        CONTEXTS[host] = context
        return context


def failing_status(endpoint):
    try:
        with open(os.path.join(DATA, 'fail')) as lines:
            for line in lines:
                parts = line.split()
                if parts and parts[0] == endpoint:
                    return int(parts[1]) if len(parts) > 1 else 500
    except FileNotFoundError:
        pass
    return None


def keep(endpoint, request, body, **extra):
    received = os.path.join(DATA, 'received')
    os.makedirs(received, exist_ok=True)
    record = {'endpoint': endpoint, 'method': request.command, 'host': request.host,
              'path': request.path_only, 'headers': dict(request.headers.items()),
              'body': body.decode('utf-8', 'replace')}
    record.update(extra)
    name = '%04d-%s.json' % (next(COUNTER), endpoint)
    with open(os.path.join(received, name), 'w') as out:
        json.dump(record, out, indent=1)


def multipart_files(request, body):
    message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
        b'Content-Type: ' + request.headers.get('Content-Type', '').encode() + b'\r\n\r\n' + body)
    if not message.is_multipart():
        return []
    return [(part.get_filename(), part.get_payload(decode=True))
            for part in message.iter_parts() if part.get_filename()]


def telemetry(request, body):
    if not all(request.headers.get('X-Mivolin-' + name) for name in ('Mids', 'Tids', 'Keys')):
        return 401, b'missing auth headers', {}
    try:
        document = json.loads(body)
    except ValueError:
        return 400, b'body is not JSON', {}
    if not isinstance(document, dict):
        return 400, b'body is not a JSON object', {}
    return 200, b'OK', {'json': document}


def logupload(request, body):
    files = multipart_files(request, body)
    if len(files) != 1 or not zipfile.is_zipfile(io.BytesIO(files[0][1])):
        return 400, b'expected one zip file', {}
    name, content = files[0]
    folder = os.path.join(DATA, 'received', 'files')
    os.makedirs(folder, exist_ok=True)
    with open(os.path.join(folder, os.path.basename(name)), 'wb') as out:
        out.write(content)
    entries = zipfile.ZipFile(io.BytesIO(content)).namelist()
    return 200, b'OK', {'file': os.path.basename(name), 'entries': entries}


MSI_NAMES = ('Installer(MivolinTerminalAdapter).msi', 'Installer(MivolinUpdateManagement).msi')


def latest_version():
    try:
        with open(os.path.join(DATA, 'release')) as release:
            return release.read().strip() or None
    except FileNotFoundError:
        return None


def withheld():
    try:
        with open(os.path.join(DATA, 'withheld')) as lines:
            return {line.strip() for line in lines}
    except FileNotFoundError:
        return set()


def msi_package(version):
    """An MSI as msiexec sees it: an OLE compound document, or nothing while DATA/broken exists."""
    if os.path.exists(os.path.join(DATA, 'broken')):
        return b''
    return bytes.fromhex('d0cf11e0a1b11ae1') + ('stand-in package %s' % version).encode().ljust(504, b'\0')


def authorised(request):
    return all(request.headers.get('X-Mivolin-' + name) for name in ('Mids', 'Tids', 'Keys'))


def form(body):
    return {key: values[0] for key, values in parse_qs(body.decode('ascii', 'replace')).items()}


def version(request, body):
    latest = latest_version()
    return (200, latest.encode(), {}) if latest else (404, b'no release', {})


def page(request, body):
    return 200, b'OK', {}


def installer(request, body):
    match = re.fullmatch(r'/MivolinTerminalAdapter/([^/]+)/([^/]+)', unquote(request.path_only))
    if not match or match.group(1) != latest_version() or match.group(2) not in MSI_NAMES:
        return 404, b'no such installer', {}
    return 200, msi_package(match.group(1)), {}


def release(request, body):
    if not authorised(request):
        return 401, b'missing auth headers', {}
    latest = latest_version()
    tta_id = parse_qs(request.query).get('ttaId', [''])[0]
    if not latest or not tta_id or tta_id in withheld():
        return 404, b'no release', {}
    location = 'https://%s/releases/%s/%s' % (request.host, latest, MSI_NAMES[0])
    return 200, b'', {'headers': {'Location': location, 'ReleaseName': 'TTA-' + latest}}


def release_msi(request, body):
    if unquote(request.path_only) != '/releases/%s/%s' % (latest_version(), MSI_NAMES[0]):
        return 404, b'no such release', {}
    return 200, msi_package(latest_version()), {}


def form_post(*required):
    def handler(request, body):
        if not authorised(request):
            return 401, b'missing auth headers', {}
        fields = form(body)
        if any(not fields.get(name) for name in required):
            return 400, b'missing form fields', {'form': fields}
        return 200, b'OK', {'form': fields}
    return handler


PRODUCT_HOST = r'(.+\.)?(paygate|paygate-cloud)\.example'
ROUTES = [
    ('telemetry', 'PUT', PRODUCT_HOST, r'/telemetry', telemetry),
    ('logupload', 'POST', PRODUCT_HOST, r'/logupload', logupload),
    ('version', 'GET', PRODUCT_HOST, r'/MivolinTerminalAdapter/version\.txt', version),
    ('updatepage', 'GET', PRODUCT_HOST, r'/update_success(2020)?\.html', page),
    ('failurepage', 'GET', PRODUCT_HOST, r'/update_failure(2020)?\.html', page),
    ('installer', 'GET', r'integrationdownloads\.example', r'/MivolinTerminalAdapter/.+', installer),
    ('release', 'GET', PRODUCT_HOST, r'/release', release),
    ('releasemsi', 'GET', PRODUCT_HOST, r'/releases/.+', release_msi),
    ('umtelemetry', 'POST', PRODUCT_HOST, r'/telemetry', form_post('ttaId')),
    ('deploymentinfo', 'POST', PRODUCT_HOST, r'/deploymentInfo', form_post('ttaId', 'releaseName', 'installerExitCode')),
    ('msidownloadfailed', 'POST', PRODUCT_HOST, r'/msiDownloadFailed', form_post('ttaId', 'releaseName')),
    ('failure', 'POST', PRODUCT_HOST, r'/tta_update_management_failure\.html', page),
]


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def __init__(self, *args, tls_host=None, **kwargs):
        self.tls_host = tls_host
        super().__init__(*args, **kwargs)

    def log_message(self, format, *args):
        sys.stderr.write('stand-in: %s %s\n' % (getattr(self, 'host', '-'), format % args))

    def do_CONNECT(self):
        host = self.path.split(':')[0]
        self.send_response(200, 'Connection established')
        self.end_headers()
        self.wfile.flush()
        try:
            tls = context_for(host).wrap_socket(self.connection, server_side=True)
            Handler(tls, self.client_address, self.server, tls_host=host)
        except (ssl.SSLError, OSError) as error:
            sys.stderr.write('stand-in: TLS with %s failed: %s\n' % (host, error))
        self.close_connection = True

    def read_body(self):
        if self.headers.get('Transfer-Encoding', '').lower() == 'chunked':
            body = b''
            while True:
                size = int(self.rfile.readline().split(b';')[0], 16)
                chunk = self.rfile.read(size + 2)[:size]
                if size == 0:
                    return body
                body += chunk
        return self.rfile.read(int(self.headers.get('Content-Length') or 0))

    def serve(self):
        url = urlsplit(self.path)
        self.host = self.tls_host or url.hostname or self.headers.get('Host', '').split(':')[0]
        self.path_only = url.path if url.scheme else self.path.split('?')[0]
        self.query = url.query
        body = self.read_body()
        for name, method, host, path, handler in ROUTES:
            if self.command == method and re.fullmatch(host, self.host) and re.fullmatch(path, self.path_only):
                status = failing_status(name)
                extra = {}
                if status is None:
                    status, answer, extra = handler(self, body)
                    headers = extra.pop('headers', {})
                else:
                    answer, headers = b'failing as told', {}
                keep(name, self, body, status=status, **extra)
                return self.answer(status, answer, headers)
        keep('unknown', self, body, status=404)
        self.answer(404, b'no such endpoint', {})

    def answer(self, status, body, headers):
        self.send_response(status)
        for name, value in headers.items():
            self.send_header(name, value)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = do_PUT = do_HEAD = do_DELETE = serve


def main():
    global DATA
    parser = argparse.ArgumentParser(description=__doc__.split('\n')[0])
    parser.add_argument('--port', type=int, default=8399)
    parser.add_argument('--data', required=True)
    parser.add_argument('--make-ca', action='store_true', help='only create the CA and print its path')
    args = parser.parse_args()
    DATA = os.path.abspath(args.data)
    _, pem = make_ca(os.path.join(DATA, 'ca'))
    if args.make_ca:
        print(pem)
        return
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    server.daemon_threads = True
    print('stand-in: serving on 127.0.0.1:%d, data in %s' % (args.port, DATA), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
