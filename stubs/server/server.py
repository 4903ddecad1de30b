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
  updatepage: GET /update_success2020.html            the updater's connectivity check page
  failurepage: GET /update_failure2020.html           where a failed connectivity check is told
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
Integration server and terminal (a server that drives a device: a plain stand-in). Requests go
to /terminals/<mid>/<tid>/... on the product's hosts with a Terminal-Key header (401 without) and
are answered with the transaction as XML, element names as Mivolin.Integ.Domain.Transaction's
properties (ID, Status IN_PROGRESS|COMPLETE, Result APPROVED|DECLINED|CANCELLED, Messages,
Question, Receipts, ExtraData, EasyclaimStatusCode, Healthpoint*); 400 with it for bad values.
  transaction: POST .../transactions   a form with transactionType and its values:
    PURCHASE amount cashout [additionalData] [askQuestions], REFUND amount: cents; an amount
      ending in 51 cents is declined. additionalData {"enableSurcharge":true} puts
      <surchargeAmount> (1.5%) in ExtraData. With askQuestions=True a purchase waits with the
      question SIGNATURE OK? (Yes/No); otherwise it completes at once with messages and a receipt.
    HEALTHPOINT_CLAIM|HEALTHPOINT_REBATE_ESTIMATE serviceType providerId claimItemCount claimTotal
      payload (healthpoint-claim-items XML): the fund pays 60% of each item; a count or total that
      does not match the items is declined (E2). A claim's HealthpointTransactionID is its ref tag.
    HEALTHPOINT_CANCEL ... refTag: cancels that claim once; 404 for an unknown ref tag.
    EASYCLAIM_BULK_BILL payload rightsAssigned, EASYCLAIM_PART_PAID|EASYCLAIM_FULLY_PAID payload:
      status code 0000; 9105 declined when rights are not assigned; 400 with 9202 for a payload
      that is not that claim type's XML (accountPaidInd N for part paid, Y for fully paid).
  answer: POST .../transactions/<id>/answer   answer=Yes|No, for a waiting transaction (409 if
                                   none); No declines
  cancel: POST .../transactions/<id>/cancel   cancels a waiting transaction (409 if none)
  altpayment: POST api.payments.example/payments/pay/v1/terminals/<mid>/<tid>/<type>/purchase|refund
                                   JSON {amountInCents, buyerRequestCode|originalTransactionId},
                                   answered with the transaction as JSON; a refund needs the ID of
                                   an earlier purchase of that type, else it is declined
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
import xml.etree.ElementTree as ET
import zipfile
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

DATA = None
COUNTER = itertools.count(1)
LOCK = threading.Lock()
CONTEXTS = {}
TERMINAL_LOCK = threading.Lock()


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


TRANSACTIONS = {}
HEALTHPOINT_CLAIMS = set()
TRANSACTION_IDS = itertools.count(1)


def new_transaction(**values):
    transaction = {'ID': 'TX%06d' % next(TRANSACTION_IDS), 'Status': 'COMPLETE', 'Messages': [],
                   'Receipts': []}
    transaction.update(values)
    TRANSACTIONS[transaction['ID']] = transaction
    return transaction


def transaction_xml(transaction):
    root = ET.Element('Transaction')
    for name, value in transaction.items():
        if name.startswith('_') or value is None:
            continue
        element = ET.SubElement(root, name)
        if name in ('Messages', 'Receipts'):
            for text in value:
                ET.SubElement(ET.SubElement(element, name[:-1]), 'Text').text = text
        elif name == 'HealthpointMessages':
            for text in value:
                ET.SubElement(element, 'string').text = text
        elif name == 'Question':
            ET.SubElement(element, 'Text').text = value['Text']
            answers = ET.SubElement(element, 'Answers')
            for answer in value['Answers']:
                ET.SubElement(answers, 'string').text = answer
        else:
            element.text = str(value)
    return ET.tostring(root, encoding='utf-8')


def dollars(cents):
    return '$%d.%02d' % divmod(int(cents), 100)


def complete(transaction, result):
    values = transaction['_request']
    transaction.update(Status='COMPLETE', Result=result, Question=None)
    transaction['Messages'].append(result)
    lines = ['MIVOLIN STAND-IN TERMINAL', values['transactionType'], 'AMOUNT   ' + dollars(values['amount'])]
    if int(values.get('cashout') or 0):
        lines.append('CASHOUT  ' + dollars(values['cashout']))
    if transaction.get('ExtraData'):
        lines.append('SURCHARGE ' + dollars(re.sub(r'\D', '', transaction['ExtraData'])))
    transaction['Receipts'].append('\n'.join(lines + [result, 'REF ' + transaction['ID']]))
    return transaction


def card_transaction(values):
    try:
        amount, cashout = int(values['amount']), int(values.get('cashout') or 0)
        additional = json.loads(values.get('additionalData') or '{}')
    except (KeyError, ValueError):
        return 400, {'Status': 'COMPLETE', 'Result': 'DECLINED', 'Messages': ['INVALID REQUEST']}
    transaction = new_transaction(_request=values, Messages=['PRESENT CARD', 'PROCESSING'])
    if additional.get('enableSurcharge'):
        transaction['ExtraData'] = '<surchargeAmount>%d</surchargeAmount>' % round(amount * 0.015)
    if values['transactionType'] == 'PURCHASE' and values.get('askQuestions') == 'True':
        transaction.update(Status='IN_PROGRESS', Question={'Text': 'SIGNATURE OK?', 'Answers': ['Yes', 'No']})
        return 200, transaction
    return 200, complete(transaction, 'DECLINED' if amount % 100 == 51 else 'APPROVED')


def healthpoint(values):
    kind = values['transactionType']
    now = datetime.now().strftime('%Y%m%d%H%M%S')
    transaction = new_transaction(HealthpointProviderId=values.get('providerId'), HealthpointServiceType=values.get('serviceType'),
                                  HealthpointTerminalDateTime=now, HealthpointTransactionDateTime=now)
    try:
        items = ET.fromstring(values['payload'].encode()).findall('claim-item')
        amounts = [int(item.findtext('claim-amount')) for item in items]
        count, total = int(values['claimItemCount']), int(values['claimTotal'])
    except (KeyError, ValueError, TypeError, ET.ParseError):
        transaction.update(Result='DECLINED', HealthpointErrorCode='E1', HealthpointErrorDescription='CLAIM ITEMS NOT VALID')
        return 400, transaction
    if kind == 'HEALTHPOINT_CANCEL':
        if values.get('refTag') not in HEALTHPOINT_CLAIMS:
            transaction.update(Result='DECLINED', HealthpointErrorCode='E4', HealthpointErrorDescription='NO CLAIM WITH THIS REF TAG')
            return 404, transaction
        HEALTHPOINT_CLAIMS.discard(values['refTag'])
        transaction.update(Result='APPROVED', HealthpointTransactionID=values['refTag'], HealthpointVoidResponseCode='00',
                           Messages=['CLAIM CANCELLED'])
        return 200, transaction
    if len(amounts) != count or sum(amounts) != total:
        transaction.update(Result='DECLINED', HealthpointErrorCode='E2',
                           HealthpointErrorDescription='ITEM COUNT OR TOTAL DOES NOT MATCH THE ITEMS', Messages=['CLAIM DECLINED'])
        return 200, transaction
    benefits = [amount * 60 // 100 for amount in amounts]
    claim_items = ''.join('<claim-item><claim-amount>%d</claim-amount><benefit-amount>%d</benefit-amount></claim-item>' % pair
                          for pair in zip(amounts, benefits))
    transaction.update(Result='APPROVED', HealthpointTransactionID='HP' + transaction['ID'][2:],
                       HealthpointTotalAmount=sum(benefits), HealthpointGapAmount=total - sum(benefits),
                       HealthpointMemberNumber=items[0].findtext('patient-id') if items else '',
                       HealthpointClaimItems=claim_items, HealthpointPhfResponseCode='00',
                       HealthpointPhfResponseCodeDescription='APPROVED', HealthpointHealthFundName='STAND-IN HEALTH FUND',
                       HealthpointHealthFundIdentifyingDigits='610000', HealthpointSettlementDateTime=now[:8],
                       HealthpointMessages=['BENEFIT ' + dollars(sum(benefits)), 'GAP ' + dollars(total - sum(benefits))],
                       Messages=['SWIPE MEMBER CARD', 'CLAIM APPROVED'])
    if kind == 'HEALTHPOINT_CLAIM':
        HEALTHPOINT_CLAIMS.add(transaction['HealthpointTransactionID'])
    else:
        transaction['HealthpointFreeText'] = 'ESTIMATE ONLY'
    return 200, transaction


EASYCLAIM_TYPES = {'EASYCLAIM_BULK_BILL': ('bulkBilleClaimingRequest', None),
                   'EASYCLAIM_PART_PAID': ('patienteClaimingRequest', 'N'),
                   'EASYCLAIM_FULLY_PAID': ('patienteClaimingRequest', 'Y')}


def easyclaim(values):
    root_name, paid = EASYCLAIM_TYPES[values['transactionType']]
    try:
        root = ET.fromstring(values.get('payload', '').encode())
        claim = root.find('claim') if root.tag.endswith('}' + root_name) else None
    except ET.ParseError:
        claim = None
    if claim is None or (paid and claim.get('accountPaidInd') != paid):
        return 400, new_transaction(Result='DECLINED', EasyclaimStatusCode='9202', Messages=['CLAIM REJECTED'])
    if paid is None and values.get('rightsAssigned') != 'True':
        return 200, new_transaction(Result='DECLINED', EasyclaimStatusCode='9105', Messages=['RIGHTS NOT ASSIGNED'])
    return 200, new_transaction(Result='APPROVED', EasyclaimStatusCode='0000', Messages=['MEDICARE CLAIM ACCEPTED'])


def transaction(request, body):
    if not request.headers.get('Terminal-Key'):
        return 401, b'missing Terminal-Key', {}
    values = form(body)
    kind = values.get('transactionType', '')
    with TERMINAL_LOCK:
        if kind in ('PURCHASE', 'REFUND'):
            status, answer = card_transaction(values)
        elif kind.startswith('HEALTHPOINT_'):
            status, answer = healthpoint(values)
        elif kind in EASYCLAIM_TYPES:
            status, answer = easyclaim(values)
        else:
            return 400, b'unknown transactionType', {'form': values}
        return status, transaction_xml(answer), {'form': values}


def waiting_transaction(request, body, step):
    if not request.headers.get('Terminal-Key'):
        return 401, b'missing Terminal-Key', {}
    values = form(body)
    with TERMINAL_LOCK:
        transaction = TRANSACTIONS.get(request.path_only.split('/')[-2])
        if transaction is None:
            return 404, b'no such transaction', {'form': values}
        if transaction['Status'] != 'IN_PROGRESS':
            return 409, transaction_xml(transaction), {'form': values}
        status, answer = step(transaction, values)
        return status, transaction_xml(answer), {'form': values}


def answer_step(transaction, values):
    if values.get('answer') not in transaction['Question']['Answers']:
        return 400, transaction
    approved = values['answer'] == 'Yes' and int(transaction['_request']['amount']) % 100 != 51
    return 200, complete(transaction, 'APPROVED' if approved else 'DECLINED')


def alternative_payment(request, body):
    if not request.headers.get('Terminal-Key'):
        return 401, b'missing Terminal-Key', {}
    payment_type, action = request.path_only.split('/')[-2:]
    try:
        values = json.loads(body)
        amount = int(values['amountInCents'])
    except (KeyError, ValueError, TypeError):
        return 400, json.dumps({'Status': 'COMPLETE', 'Result': 'DECLINED', 'Messages': [{'Text': 'INVALID REQUEST'}]}).encode(), {}
    with TERMINAL_LOCK:
        result = 'DECLINED' if amount % 100 == 51 else 'APPROVED'
        if action == 'refund':
            original = TRANSACTIONS.get(values.get('originalTransactionId'), {})
            if original.get('_altpayment') != payment_type + '/purchase':
                result = 'DECLINED'
        transaction = new_transaction(_altpayment=payment_type + '/' + action, Result=result)
        receipt = '\n'.join([payment_type.upper() + ' ' + action.upper(), 'AMOUNT   ' + dollars(amount), result, 'REF ' + transaction['ID']])
        answer = {'ID': transaction['ID'], 'Status': 'COMPLETE', 'Result': result,
                  'Messages': [{'Text': payment_type.upper() + ' ' + result}], 'Receipts': [{'Text': receipt}]}
    return 200, json.dumps(answer).encode(), {'json': values}


PRODUCT_HOST = r'(.+\.)?(paygate|paygate-cloud)\.example'
TERMINAL = r'terminals/[^/]+/[^/]+/'
ROUTES = [
    ('telemetry', 'PUT', PRODUCT_HOST, r'/telemetry', telemetry),
    ('logupload', 'POST', PRODUCT_HOST, r'/logupload', logupload),
    ('version', 'GET', PRODUCT_HOST, r'/MivolinTerminalAdapter/version\.txt', version),
    ('updatepage', 'GET', PRODUCT_HOST, r'/update_success2020\.html', page),
    ('failurepage', 'GET', PRODUCT_HOST, r'/update_failure2020\.html', page),
    ('installer', 'GET', r'integrationdownloads\.example', r'/MivolinTerminalAdapter/.+', installer),
    ('release', 'GET', PRODUCT_HOST, r'/release', release),
    ('releasemsi', 'GET', PRODUCT_HOST, r'/releases/.+', release_msi),
    ('umtelemetry', 'POST', PRODUCT_HOST, r'/telemetry', form_post('ttaId')),
    ('deploymentinfo', 'POST', PRODUCT_HOST, r'/deploymentInfo', form_post('ttaId', 'releaseName', 'installerExitCode')),
    ('msidownloadfailed', 'POST', PRODUCT_HOST, r'/msiDownloadFailed', form_post('ttaId', 'releaseName')),
    ('failure', 'POST', PRODUCT_HOST, r'/tta_update_management_failure\.html', page),
    ('transaction', 'POST', PRODUCT_HOST, '/' + TERMINAL + r'transactions', transaction),
    ('answer', 'POST', PRODUCT_HOST, '/' + TERMINAL + r'transactions/[^/]+/answer', lambda r, b: waiting_transaction(r, b, answer_step)),
    ('cancel', 'POST', PRODUCT_HOST, '/' + TERMINAL + r'transactions/[^/]+/cancel',
     lambda r, b: waiting_transaction(r, b, lambda t, v: (200, complete(t, 'CANCELLED')))),
    ('altpayment', 'POST', r'api\.payments\.example', r'/payments/pay/v1/' + TERMINAL + r'[^/]+/(purchase|refund)', alternative_payment),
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

    do_GET = do_POST = do_PUT = serve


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
