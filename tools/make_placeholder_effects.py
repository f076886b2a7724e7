#!/usr/bin/env python3
"""Writes the blank placeholder effects src/Content/BM/data/bmsln/<name>.xnb for the BISHAMON
stand-in (stubs/Bishamon.cs): each names Fenvarex.Xna.Importer.RefBmslnReader, TagGame, and its
body is an empty .bmb image (Int32 length 0), so the effect lists no textures, models or nested
bmsln and has no length. Usage: python3 tools/make_placeholder_effects.py"""
import os, struct

# Every name the game creates an effect from (BishamonComponent.Initialize, EnemyManager,
# BishamonLoader.Effect).
NAMES = ("tori ball count_feed count_just2 count count_but count_allbut idou nonoloce nonoce3 "
         "nonogaloce_02 tatumaki4 mahou_1 sonarball2 sonar4 iwa sinnka").split()

reader = b"Fenvarex.Xna.Importer.RefBmslnReader, TagGame"
payload = (b"\x01" + bytes([len(reader)]) + reader + struct.pack("<i", 0)  # 1 reader, version 0
           + b"\x00" + b"\x01" + struct.pack("<i", 0))                    # no shared; object: reader 1, empty image
data = b"XNBd\x05\x00" + struct.pack("<i", 10 + len(payload)) + payload

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "src", "Content", "BM", "data", "bmsln")
os.makedirs(root, exist_ok=True)
for name in NAMES:
    with open(os.path.join(root, name + ".xnb"), "wb") as f:
        f.write(data)
print(len(NAMES), "effects written under", os.path.normpath(root))
