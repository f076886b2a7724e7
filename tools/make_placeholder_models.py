#!/usr/bin/env python3
"""Writes the blank placeholder models (one root bone, no meshes) under src/Content/Model as
MonoGame 3.8 DesktopGL .xnb files; skinned ones carry a SkinnedModel.SkinningData in Model.Tag
(read by SkinnedModel.SkinningDataReader, TagGame) with the clips the code asks for, no keyframes,
one identity bone. Clip lengths are in 60 fps frames, long enough for the frame marks the enemy
code counts within each clip. Usage: python3 tools/make_placeholder_models.py"""
import os, struct

STATIC = ["water04plt", "O_Cube1", "Sky/Skydome02", "Sky/AloundA01", "Sky/AloundB01",
          "Effect/tendo_line_efectr", "Effect/tendo_item_efectr"] + ["MapChip/" + n for n in (
          "road03 Straight05 Curveout05 Curve05 Circle05 oneJyuji05 oneCurve05 oneStraight05 oneTg05 "
          "oneTg05B BuildingIn04 Building08 Building09C Building05 tower05B wall05 wallend05 wallL05 "
          "BuildingB05B arch05fix Cover05 water04plt").split()]
NONOSS = {"Walk": 60, "Dive": 160}
SKINNED = {
    "player_model": dict.fromkeys("taiki walk run shot kamae win lose".split(), 60),
    "Enemy/cokanos": {"Bound": 60, "Glid": 210},
    "Enemy/cokanotoss": {"Fly": 120, "Rise": 60, "Attack": 60},
    "Enemy/Egg01G": {"Egg01": 60}, "Enemy/Egg01R": {"Egg01": 60},
    "Enemy/hyunofas": {"hyunofas_walk": 80, "hyunofas_start": 60, "hyunofas_roll": 60,
                       "hyunofas_fin": 60, "hyunofas_run": 60},
    "Enemy/nonofas": dict.fromkeys(["nonofas_" + n for n in "walk start roll fin run".split()], 60),
    "Enemy/nongaloss": {"Walk": 160, "Release": 60, "Set": 60, "Tackle": 80},
    "Enemy/nonloss": {"Walk": 160, "Finding": 60, "Rush": 60},
    "Enemy/nonoss": NONOSS, "Enemy/nonossB": NONOSS, "Enemy/nonossR": NONOSS,
}

def u7(n):                                   # 7-bit encoded int (counts < 128 here)
    return bytes([n])
def s(t): b = t.encode(); return u7(len(b)) + b
def i32(v): return struct.pack("<i", v)
IDENTITY = b"".join(struct.pack("<f", x) for x in (1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1))

def model_xnb(clips=None):
    readers = ["Microsoft.Xna.Framework.Content.ModelReader", "Microsoft.Xna.Framework.Content.StringReader"]
    tag = b"\x00"                            # Tag = null
    if clips is not None:
        readers.append("SkinnedModel.SkinningDataReader, TagGame")
        tag = (u7(3) + i32(len(clips))
               + b"".join(s(n) + struct.pack("<q", round(f * 10_000_000 / 60)) + i32(0)  # name, ticks, 0 keys
                          for n, f in clips.items())
               + i32(1) + IDENTITY + i32(1) + IDENTITY + i32(1) + i32(-1))  # bind, inverse bind, parents
    body = (u7(1) + struct.pack("<I", 1) + u7(2) + s("root") + IDENTITY  # 1 bone: name, transform
            + b"\x00" + struct.pack("<I", 0)   # no parent, no children
            + i32(0) + b"\x01" + tag)          # no meshes, root bone = bone 0, Tag
    payload = u7(len(readers)) + b"".join(s(r) + i32(0) for r in readers) + u7(0) + body
    return b"XNBd\x05\x00" + i32(10 + len(payload)) + payload

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Content", "Model")
for name, clips in [(n, None) for n in STATIC] + list(SKINNED.items()):
    path = os.path.join(root, name + ".xnb")
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(model_xnb(clips))
print(len(STATIC) + len(SKINNED), "models written under", os.path.normpath(root))
