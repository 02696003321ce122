# Test data: the profiler package's client scene camera script. It profiles the user's scene per camera:
# one CSV per camera, and CameraTest_Sequence_<camera>.json with the assets seen in each frame.
import os
import sys
import time

sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), ".."))
import profile_csv


def asset(name, polygons):
    texture = {"textureName": "T_" + name, "texturePath": "/Game/Textures/T_" + name, "textureParam": "BaseColor", "textureSize": "2048_2048"}
    return {"actorName": name, "staticMeshName": "SM_" + name, "staticMeshPath": "/Game/Meshes/SM_" + name,
            "position": {"x": 0, "y": 0, "z": 0}, "rotation": {"yaw": 0, "pitch": 0, "roll": 0}, "scale": {"x": 1, "y": 1, "z": 1},
            "lodLevel": 0, "distance": 100.0, "screenSize": 0.5, "precentTri": 0.4, "PolygonCount": polygons,
            "materialWithTexture": {"M_" + name: {"T_" + name: texture}}}


# CameraA is CPU-bound at frame 5, CameraB GPU-bound at frame 7 (FrameTime, GameThreadTime, GPUTime in ms).
heavy = [("Rock", 50000), ("Tree", 20000), ("Fence", 9000), ("Bench", 7000), ("Lamp", 5000), ("Sign", 1000)]
cameras = {
    "CameraA": ({5: (58.0, 55.0, 20.0)}, {"5": {name: asset(name, polygons) for name, polygons in heavy}}),
    "CameraB": ({7: (45.0, 20.0, 44.0)}, {"7": {"House": asset("House", 80000)}}),
}
# Sign's entry has no PolygonCount, and one of House's textures has a size that is not width_height.
del cameras["CameraA"][1]["5"]["Sign"]["PolygonCount"]
house = cameras["CameraB"][1]["7"]["House"]["materialWithTexture"]["M_House"]
house["T_House_Mask"] = dict(house["T_House"], textureName="T_House_Mask", textureSize="Mask")
for camera, (slow, frames) in cameras.items():
    time.sleep(0.05)
    profile_csv.write(sys.argv[1], camera, slow=slow)
    profile_csv.write_json(sys.argv[1], "CameraTest_Sequence_" + camera + ".json", frames)
