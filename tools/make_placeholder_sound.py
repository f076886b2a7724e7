#!/usr/bin/env python3
"""Writes the placeholder XACT files src/Content/Sound/TagGame.xgs, "Wave Bank.xwb", "Sound Bank.xsb":
silent 16-bit mono PCM for all 27 cues of GameSound (layout as MonoGame 3.8.3 reads it).
SE cues play 0.1 s once; BGM cues loop a 0.5 s silence forever (PlayWave event, loop count 255).
Categories: Global, Default (SE), Music (title/select), bgm_day and bgm_night (crossfaded by MainGameScreen).
Cue variables Distance/OrientationAngle exist because Cue.Apply3D looks them up."""
import os, struct, sys

CATS = ['Global', 'Default', 'Music', 'bgm_day', 'bgm_night']
BGM = {'bgm_daytime': 3, 'bgm_night': 4, 'bgm_daytime2': 3, 'bgm_night2': 4, 'bgm_title': 2, 'bgm_select': 2}
SE = ('count1 count2 count3 nonoss_ground galoss_run notoss_wing notoss_jump notoss_jump2 shot fass_atack '
      'fass_atack2 decide cancel select_pause select_picture select_stone game_clear game_over white attack attack_hit').split()
# (name, flags, init, min, max): flags 1 public, 4 cue instance (else global), 8 reserved
VARS = [('SpeedOfSound', 9, 343.5, 0.0, 1e6), ('Distance', 13, 0.0, 0.0, 1e6),
        ('OrientationAngle', 13, 0.0, 0.0, 180.0), ('DopplerPitchScalar', 13, 1.0, 0.0, 4.0)]
RATE = 22050

def xgs():
    cats = b''.join(struct.pack('<BHHBHBB', 255, 0, 0, 0, 0, 180, 0) for _ in CATS)  # no instance limit, 0 dB
    vars_ = b''.join(struct.pack('<Bfff', f, i, lo, hi) for _, f, i, lo, hi in VARS)
    catn = b''.join(c.encode() + b'\0' for c in CATS); varn = b''.join(v[0].encode() + b'\0' for v in VARS)
    co = 77; vo = co + len(cats); cno = vo + len(vars_); vno = cno + len(catn)
    h = b'XGSF' + struct.pack('<HHHIIB', 45, 42, 0, 0, 0, 1) + struct.pack('<7H', len(CATS), len(VARS), 0, 0, 0, 0, 0)
    h += struct.pack('<11I', co, vo, 0, 0, 0, 0, cno, vno, 0, 0, 0)
    return h + cats + vars_ + catn + varn

def xwb(waves):
    meta_off = 52 + 84; play_off = (meta_off + 24 * len(waves) + 2047) // 2048 * 2048
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)          # PCM, mono, rate, block align 2, 16-bit
    data = b''; entries = b''
    for w in waves:
        entries += struct.pack('<6I', (len(w) // 2) << 4, fmt, len(data), len(w), 0, 0); data += w + bytes(-len(w) % 4)
    segs = [(52, 84), (meta_off, 24 * len(waves)), (0, 0), (0, 0), (play_off, len(data))]
    out = b'WBND' + struct.pack('<ii', 46, 44) + b''.join(struct.pack('<ii', *s) for s in segs)
    out += struct.pack('<ii', 0, len(waves)) + b'Wave Bank'.ljust(64, b'\0') + struct.pack('<iii', 24, 64, 4) + entries
    return out.ljust(play_off, b'\0') + data

def xsb():
    cues = [(n, 'bgm') for n in BGM] + [(n, 'se') for n in SE]
    names = b''.join(n.encode() + b'\0' for n, _ in cues)
    cue_off = 74 + 128; names_off = cue_off + 5 * len(cues); snd_off = names_off + len(names)
    table = b''; sounds = b''
    for n, kind in cues:
        off = snd_off + len(sounds); table += struct.pack('<BI', 0, off)
        if kind == 'se':   # simple sound: track 0 of wave bank 0, category Default
            sounds += struct.pack('<BHBhBHHB', 0, 1, 180, 0, 0, 12, 0, 0)
        else:              # complex sound, 1 clip -> PlayWave event (id 1, time 0) on track 1, loop count 255
            clip_at = off + 10 + 9
            sounds += struct.pack('<BHBhBHB', 1, BGM[n], 180, 0, 0, 0, 1) + struct.pack('<BIHH', 180, clip_at, 0, 0)
            sounds += struct.pack('<BIHBBHBBHH', 1, 1, 0, 0, 0, 1, 0, 255, 0, 0)
    h = b'SDBK' + struct.pack('<HHHIIB', 46, 43, 0, 0, 0, 1)
    h += struct.pack('<HHHHBHHH', len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0)
    h += struct.pack('<10I', cue_off, 0, names_off, 0, 0, 0, 74 + 64, 0, 0, snd_off)
    return h + b'Sound Bank'.ljust(64, b'\0') + b'Wave Bank'.ljust(64, b'\0') + table + names + sounds

if __name__ == '__main__':
    out = sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(__file__), '..', 'src', 'Content', 'Sound')
    os.makedirs(out, exist_ok=True)
    for name, data in (('TagGame.xgs', xgs()), ('Wave Bank.xwb', xwb([bytes(2 * RATE // 10), bytes(RATE)])),
                       ('Sound Bank.xsb', xsb())):
        open(os.path.join(out, name), 'wb').write(data)
