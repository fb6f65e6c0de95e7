#!/usr/bin/env python3
# Writes the blank placeholder XACT audio beside this script: sound.xgs (categories Default, Music,
# Effects, AllOut) and, per sound group that StarterGame2D/Game.cs registers, <group>.xwb (one
# 0.1 s silent 16-bit mono PCM wave) and <group>.xsb (one simple cue per name the game plays, all
# playing that wave once). Layouts as MonoGame's XACT readers (AudioEngine, WaveBank, SoundBank) read them.
# Usage: python3 data/sound/make_banks.py
import glob, os, struct, xml.etree.ElementTree as ET

HERE = os.path.dirname(os.path.abspath(__file__))
CATEGORIES = ["Default", "Music", "Effects", "AllOut"]
VOICE = lambda name, ids: [f"{name} {i}" for i in ids]
CUES = {  # the cues the code plays, by group; the dialog data adds its own below
    "pelveren": VOICE("Pelveren", [4, 5, 10, 11, 14, 15, 16, 18, 19]),
    "cass": VOICE("Cass", [5, 6, 7, 15, 16, 17, 20, 21, 22, "EasySetting", "8_1", "9_1", "10_1", "11_1", "12_1"]),
    "john": VOICE("John", [3, 4, 5, 6, 8, 9, 10, 11, 12, 15, 16, 17, 20, 21]),
    "steve": VOICE("Steve", [4, 5, 6, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 20, 21, 22, "Napalm"])
             + [f"Steve_{s}_{i}_{ab}" for s in ("Setup", "Final") for ab in "ab" for i in (1, 2)],
    "zero": VOICE("Captive Zero", list(range(4, 16)) + list(range(17, 23))),
    "scientist": VOICE("Scientist", [6, 7, 8, 9, 10, 11, 12] + list(range(14, 22)) + ["LoseWithZero"]),
    "effects": ["Select", "PieceSelect", "MenuMove", "negativeBloop", "DestructMove", "DestructLose", "DestructWin"],
    "music": ["MainMusic", "ambient1", "SecondMusic"],
    **{f"campLev{n}": [] for n in range(1, 13)},
    "themes": [f"{c}Theme{n}" for c in ("Gertrude", "Cassandra", "CaptiveZero", "John", "Steve", "Scientist")
               for n in range(5, 10)],
    "endLevel": [],
    "wisp": ["wisp5_1", "wisp6_1", "wisp7_1", "wisp9_1", "wisp12_1"],
}
for f in sorted(glob.glob(os.path.join(HERE, "..", "dialog", "*Dialog*.xml"))):
    for page in ET.parse(f).getroot().iter("Dialogs"):
        if page.findtext("Cue") not in CUES[page.findtext("Group")]:
            CUES[page.findtext("Group")].append(page.findtext("Cue"))

def category(group):
    if group in ("music", "themes", "wisp"): return "Music"
    if group == "effects": return "Effects"
    if group.startswith("campLev") or group == "endLevel": return "AllOut"
    return "Default"

name64 = lambda s: s.encode().ljust(64, b"\0")
RATE, SECONDS = 22050, 0.1
WAVE = bytes(2 * int(RATE * SECONDS))  # silence, 16-bit mono

def write(name, data):
    with open(os.path.join(HERE, name), "wb") as f: f.write(data)

def xgs():
    head = 19 + 14 + 44
    cats = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0xFFFF, 0xB4, 3 if c == "Music" else 2) for c in CATEGORIES)
    names = b"".join(c.encode() + b"\0" for c in CATEGORIES)
    end = head + len(cats) + len(names)
    return (b"XGSF" + struct.pack("<HHHIIB", 45, 42, 0, 0, 0, 1)
            + struct.pack("<7H", len(CATEGORIES), 0, 0, 0, 0, 0, 0)
            + struct.pack("<11I", head, end, end, end, end, end, head + len(cats), end, end, end, end)
            + cats + names)

def xwb(group):
    fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31  # PCM, 1 channel, rate, block align 2, 16-bit
    data = struct.pack("<ii", 0, 1) + name64(group) + struct.pack("<iiiiQ", 24, 64, 4, 0, 0)
    meta = struct.pack("<IIiiii", (len(WAVE) // 2) << 4, fmt, 0, len(WAVE), 0, 0)
    segs = [(52, len(data)), (52 + len(data), len(meta)), (0, 0), (0, 0), (52 + len(data) + len(meta), len(WAVE))]
    return b"WBND" + struct.pack("<ii", 46, 44) + b"".join(struct.pack("<ii", *s) for s in segs) + data + meta + WAVE

def xsb(group):
    cues = CUES[group]
    names = b"".join(c.encode() + b"\0" for c in cues)
    banks, sound = 74 + 64, 74 + 64 + 64
    simple = sound + 12
    names_at = simple + 5 * len(cues)
    return (b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
            + struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, 1, len(names), 0)
            + struct.pack("<10I", simple, 0xFFFFFFFF, names_at, 0xFFFFFFFF, 0xFFFFFFFF, 0xFFFFFFFF,
                          banks, 0xFFFFFFFF, 0xFFFFFFFF, sound)
            + name64(group) + name64(group)
            + struct.pack("<BHBhBHHB", 0, CATEGORIES.index(category(group)), 0xB4, 0, 0, 0, 0, 0)
            + b"".join(struct.pack("<BI", 0, sound) for _ in cues) + names)

write("sound.xgs", xgs())
for g in CUES:
    write(g + ".xwb", xwb(g))
    write(g + ".xsb", xsb(g))
