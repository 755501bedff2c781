# Stand-in for the OpenERP server: its XML-RPC login and the upload method that GartaZo calls.
import base64
import os
import ssl
import sys
from xmlrpc.server import SimpleXMLRPCServer, SimpleXMLRPCRequestHandler

DATABASE, USER, PASSWORD, UID = 'rpcdb', 'clouduser', 'cloudpass', 1
MODEL, METHOD = 'gartazo.upload', 'upload_file'
FOLDER = sys.argv[2]


class Handler(SimpleXMLRPCRequestHandler):
    rpc_paths = ('/xmlrpc/common', '/xmlrpc/object')


def login(database, user, password):
    return UID if (database, user, password) == (DATABASE, USER, PASSWORD) else False


def execute(database, uid, password, model, method, code, kind, name, data):
    if login(database, USER, password) != uid or (model, method) != (MODEL, METHOD):
        raise Exception('Accesso negato a %s.%s' % (model, method))
    if not data:
        return [False, 'File %s vuoto' % name]
    path = os.path.join(FOLDER, code, kind)
    os.makedirs(path, exist_ok=True)
    with open(os.path.join(path, name), 'wb') as stored:
        stored.write(base64.b64decode(data))
    return [True, 'File %s ricevuto' % name]


server = SimpleXMLRPCServer(('127.0.0.1', int(sys.argv[1])), Handler, logRequests=False)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[3])
server.socket = context.wrap_socket(server.socket, server_side=True)
server.register_function(login)
server.register_function(execute)
server.serve_forever()
