# Test data of the profiler package: writes a CSV profile where Unreal's CSV profiler writes it
# (Saved/Profiling/CSV of the project): an EVENTS column, the stats, the header repeated at the end.
import json
import os
import time

HEADER = "EVENTS,FrameTime,GameThreadTime,GPUTime"


def saved(project_file, kind):
    folder = os.path.join(os.path.dirname(os.path.abspath(project_file)), "Saved", "Profiling", kind)
    os.makedirs(folder, exist_ok=True)
    return folder


def write(project_file, name, frames=720, slow=None):
    rows = [HEADER]
    for frame in range(frames):
        rows.append(",%s,%s,%s" % (slow or {}).get(frame, (16.0, 12.0, 14.0)))
    rows += [HEADER, "[HasHeaderRowAtEnd],1"]
    path = os.path.join(saved(project_file, "CSV"), "%s_%d.csv" % (name, time.time_ns()))
    with open(path, "w") as f:
        f.write("\n".join(rows) + "\n")
    return path


def write_json(project_file, name, data):
    with open(os.path.join(saved(project_file, "JSON"), name), "w") as f:
        json.dump(data, f)
