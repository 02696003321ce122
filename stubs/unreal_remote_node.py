#!/usr/bin/env python3
# Stand-in for a running Unreal Editor's remote execution node. It answers ping with pong (its node data:
# the project name and path it was given), on open_connection connects to the command address it is sent,
# runs each command's Python with this python3 as the exec_mode says, and answers command_result.
#   python3 stubs/unreal_remote_node.py --bind 127.0.0.2:6766 --project MyGame --path /path/to/MyGame.uproject
import argparse
import contextlib
import io
import json
import socket
import threading
import traceback
import uuid

parser = argparse.ArgumentParser()
parser.add_argument("--bind", default="127.0.0.2:6766")
parser.add_argument("--project", default="MyGame")
parser.add_argument("--path", default="")
options = parser.parse_args()
node_id = str(uuid.uuid4())
node_data = {"user": "stand-in", "machine": socket.gethostname(), "engine_version": "5.3", "engine_root": "",
             "project_root": options.path, "project_name": options.project}


def message(kind, dest, data=None):
    body = {"version": 1, "magic": "ue_py", "type": kind, "source": node_id, "dest": dest}
    if data is not None:
        body["data"] = data
    return json.dumps(body).encode()


def run(command, exec_mode):
    output = io.StringIO()
    success, result = True, "None"
    try:
        with contextlib.redirect_stdout(output):
            if exec_mode == "EvaluateStatement":
                result = repr(eval(command, {}))
            elif exec_mode == "ExecuteFile" and command.endswith(".py"):
                exec(open(command).read(), {"__name__": "__main__"})
            else:
                exec(command, {"__name__": "__main__"})
    except Exception:
        success, result = False, traceback.format_exc()
    return {"success": success, "command": command, "result": result,
            "output": [{"type": "Info", "output": output.getvalue()}]}


def serve(connection, client_id):
    with connection:
        while True:
            data = connection.recv(8192)
            if not data:
                return
            request = json.loads(data)
            if request.get("type") == "command":
                body = request["data"]
                connection.sendall(message("command_result", client_id, run(body["command"], body.get("exec_mode", "ExecuteFile"))))


host, port = options.bind.rsplit(":", 1)
broadcast = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
broadcast.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
broadcast.bind((host, int(port)))
print("node " + node_id + " on " + options.bind, flush=True)
while True:
    data, sender = broadcast.recvfrom(8192)
    try:
        request = json.loads(data)
    except ValueError:
        continue
    if request.get("magic") != "ue_py" or request.get("version") != 1 or request.get("source") == node_id:
        continue
    if request.get("type") == "ping":
        broadcast.sendto(message("pong", request["source"], node_data), sender)
    elif request.get("type") == "open_connection" and request.get("dest") == node_id:
        command = socket.create_connection((request["data"]["command_ip"], request["data"]["command_port"]))
        threading.Thread(target=serve, args=(command, request["source"]), daemon=True).start()
