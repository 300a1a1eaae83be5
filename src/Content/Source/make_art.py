#!/usr/bin/env python3
"""Writes the blank placeholder textures (flat colours and plain shapes only) as PNG files.

Python 3 standard library only. Run from anywhere: python3 make_art.py
Output goes next to this script (GUI/, Extra/, Billboards/, Models/Reactor/).
"""
import math
import os
import struct
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
SS = 4  # supersampling per axis for the edges of circles, triangles and bars


class Canvas:
    """Straight-alpha RGBA canvas, painted with flat colours."""

    def __init__(self, w, h, color=(0, 0, 0, 0)):
        self.w, self.h = w, h
        self.px = [list(color) for _ in range(w * h)]

    def blend(self, x, y, color, coverage=1.0):
        if coverage <= 0 or not (0 <= x < self.w and 0 <= y < self.h):
            return
        dst = self.px[y * self.w + x]
        sa = color[3] / 255.0 * coverage
        da = dst[3] / 255.0
        oa = sa + da * (1 - sa)
        if oa <= 0:
            self.px[y * self.w + x] = [0, 0, 0, 0]
            return
        out = [(color[i] * sa + dst[i] * da * (1 - sa)) / oa for i in range(3)]
        self.px[y * self.w + x] = out + [oa * 255.0]

    def rect(self, x0, y0, x1, y1, color):
        """Fills pixels x0 <= x < x1, y0 <= y < y1."""
        for y in range(max(0, y0), min(self.h, y1)):
            for x in range(max(0, x0), min(self.w, x1)):
                self.blend(x, y, color)

    def border(self, color, width=2):
        w, h = self.w, self.h
        self.rect(0, 0, w, width, color)
        self.rect(0, h - width, w, h, color)
        self.rect(0, width, width, h - width, color)
        self.rect(w - width, width, w, h - width, color)

    def shape(self, inside, color, box=None):
        """Paints where inside(x, y) is true (pixel-space floats), with supersampled edges."""
        x0, y0, x1, y1 = box if box else (0, 0, self.w, self.h)
        for y in range(max(0, int(y0)), min(self.h, int(math.ceil(y1)))):
            for x in range(max(0, int(x0)), min(self.w, int(math.ceil(x1)))):
                hits = 0
                for sy in range(SS):
                    for sx in range(SS):
                        if inside(x + (sx + 0.5) / SS, y + (sy + 0.5) / SS):
                            hits += 1
                self.blend(x, y, color, hits / float(SS * SS))

    def circle(self, cx, cy, r, color):
        self.shape(lambda x, y: (x - cx) ** 2 + (y - cy) ** 2 <= r * r, color,
                   (cx - r - 1, cy - r - 1, cx + r + 1, cy + r + 1))

    def ring(self, cx, cy, r, width, color):
        ri = r - width
        self.shape(lambda x, y: ri * ri <= (x - cx) ** 2 + (y - cy) ** 2 <= r * r, color,
                   (cx - r - 1, cy - r - 1, cx + r + 1, cy + r + 1))

    def bar(self, ax, ay, bx, by, width, color):
        """A straight bar (thick line segment) from a to b."""
        dx, dy = bx - ax, by - ay
        length2 = dx * dx + dy * dy

        def inside(x, y):
            t = max(0.0, min(1.0, ((x - ax) * dx + (y - ay) * dy) / length2))
            px, py = ax + t * dx, ay + t * dy
            return (x - px) ** 2 + (y - py) ** 2 <= (width / 2.0) ** 2

        m = width
        self.shape(inside, color, (min(ax, bx) - m, min(ay, by) - m, max(ax, bx) + m, max(ay, by) + m))

    def triangle(self, pts, color):
        (ax, ay), (bx, by), (cx, cy) = pts

        def side(px, py, qx, qy, x, y):
            return (qx - px) * (y - py) - (qy - py) * (x - px)

        def inside(x, y):
            s1 = side(ax, ay, bx, by, x, y)
            s2 = side(bx, by, cx, cy, x, y)
            s3 = side(cx, cy, ax, ay, x, y)
            return (s1 >= 0 and s2 >= 0 and s3 >= 0) or (s1 <= 0 and s2 <= 0 and s3 <= 0)

        xs, ys = [p[0] for p in pts], [p[1] for p in pts]
        self.shape(inside, color, (min(xs) - 1, min(ys) - 1, max(xs) + 1, max(ys) + 1))

    def save(self, rel):
        path = os.path.join(HERE, rel)
        os.makedirs(os.path.dirname(path), exist_ok=True)
        raw = bytearray()
        for y in range(self.h):
            raw.append(0)
            for x in range(self.w):
                raw.extend(max(0, min(255, int(round(c)))) for c in self.px[y * self.w + x])

        def chunk(tag, data):
            return struct.pack(">I", len(data)) + tag + data + struct.pack(">I", zlib.crc32(tag + data) & 0xffffffff)

        png = b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", self.w, self.h, 8, 6, 0, 0, 0))
        png += chunk(b"IDAT", zlib.compress(bytes(raw), 9)) + chunk(b"IEND", b"")
        with open(path, "wb") as f:
            f.write(png)


# Palette: semi-opaque dark fills with lighter 2 px borders.
PANEL_FILL, PANEL_EDGE = (18, 24, 36, 205), (105, 125, 160, 255)
BUTTON = {  # variant suffix -> (fill, border, symbol)
    "": ((38, 50, 70, 225), (120, 140, 175, 255), (215, 225, 240, 255)),
    "_H": ((72, 94, 128, 235), (175, 195, 225, 255), (255, 255, 255, 255)),
    "_C": ((14, 18, 28, 240), (80, 92, 115, 255), (150, 160, 180, 255)),
}


def panel(name, w, h, fill=PANEL_FILL, edge=PANEL_EDGE):
    c = Canvas(w, h, fill)
    c.border(edge)
    c.save("GUI/%s.png" % name)


def gui():
    panel("BigPanel", 256, 192)
    panel("BlankPanel", 256, 64, (26, 32, 46, 190))
    panel("ConnectPanelBox", 256, 192)
    panel("HostGame", 256, 192)
    panel("JoinGame", 128, 256)
    panel("ListBox", 256, 256, (12, 16, 24, 215))
    panel("MessageBox", 256, 128)
    panel("TextBox", 256, 64, (8, 10, 16, 225), (140, 150, 170, 255))
    panel("UpPanel", 512, 64)

    for suffix, (fill, edge, sym) in BUTTON.items():
        # TextButton: a plain bordered bar; the game writes its caption over it.
        c = Canvas(128, 32, fill)
        c.border(edge)
        c.save("GUI/TextButton%s.png" % suffix)

        # DownButton: a tab with a down-pointing triangle (rotated to left/right arrows in JoinGame).
        c = Canvas(128, 32, fill)
        c.border(edge)
        c.triangle([(52, 9), (76, 9), (64, 24)], sym)
        c.save("GUI/DownButton%s.png" % suffix)

        # ExitButton: a square with a plain X.
        c = Canvas(64, 64, fill)
        c.border(edge)
        c.bar(18, 18, 46, 46, 6, sym)
        c.bar(46, 18, 18, 46, 6, sym)
        c.save("GUI/ExitButton%s.png" % suffix)

        # SearchButton: a round button with a ring and a straight handle.
        c = Canvas(64, 64)
        c.circle(32, 32, 31, edge)
        c.circle(32, 32, 29, fill[:3] + (255,))
        c.ring(28, 28, 12, 4, sym)
        c.bar(37, 37, 47, 47, 5, sym)
        c.save("GUI/SearchButton%s.png" % suffix)

    # CheckBox is the empty box; Check / Check_C are drawn over it (checked / pressed).
    c = Canvas(64, 64, (8, 10, 16, 225))
    c.border((140, 150, 170, 255))
    c.save("GUI/CheckBox.png")
    c = Canvas(64, 64)
    c.rect(14, 14, 50, 50, (120, 200, 255, 255))
    c.save("GUI/Check.png")
    c = Canvas(64, 64)
    c.rect(14, 14, 50, 50, (55, 95, 130, 255))
    c.save("GUI/Check_C.png")

    # Line / Line_C: the list box's selected-row bar (normal / pressed).
    c = Canvas(256, 32, (70, 100, 145, 150))
    c.border((150, 180, 220, 255))
    c.save("GUI/Line.png")
    c = Canvas(256, 32, (30, 45, 70, 190))
    c.border((90, 110, 140, 255))
    c.save("GUI/Line_C.png")

    # LoadingCircle: 8 frames of 64x64 in one row, one dot at each of 8 positions on a circle
    # (drawn additively, so the background is transparent black).
    c = Canvas(512, 64)
    for f in range(8):
        a = -math.pi / 2 + f * 2 * math.pi / 8
        c.circle(f * 64 + 32 + 22 * math.cos(a), 32 + 22 * math.sin(a), 7, (230, 240, 255, 255))
    c.save("GUI/LoadingCircle.png")

    # MainMenuPicture: a flat background with one plain rectangle.
    c = Canvas(1280, 768, (10, 14, 22, 255))
    c.rect(160, 160, 1120, 608, (22, 30, 46, 255))
    c.save("GUI/MainMenuPicture-768x1280.png")


def extra():
    # Aim: a plain white cross on transparent (the game tints it).
    c = Canvas(64, 64)
    c.rect(30, 4, 34, 26, (255, 255, 255, 255))
    c.rect(30, 38, 34, 60, (255, 255, 255, 255))
    c.rect(4, 30, 26, 34, (255, 255, 255, 255))
    c.rect(38, 30, 60, 34, (255, 255, 255, 255))
    c.save("Extra/Aim.png")

    # BlueExplosion_W4_H5: 4 columns x 5 rows of 64x64 frames, a blue disc growing and fading.
    c = Canvas(256, 320)
    for i in range(20):
        t = i / 19.0
        cx, cy = (i % 4) * 64 + 32, (i // 4) * 64 + 32
        c.circle(cx, cy, 6 + 24 * t, (60, 120, 255, int(255 * (1 - t) ** 1.2)))
        c.circle(cx, cy, 3 + 12 * t, (170, 210, 255, int(255 * (1 - t) ** 1.5)))
    c.save("Billboards/BlueExplosion_W4_H5.png")

    # ReactorPoster: the room seen from the side - a rectangle, a half disc (the tubes) on the
    # right wall and a small square (the box) on the floor.
    c = Canvas(256, 192, (14, 20, 30, 255))
    c.border((105, 125, 160, 255), 4)
    c.rect(40, 30, 216, 162, (40, 52, 72, 255))
    c.shape(lambda x, y: x >= 188 and (x - 216) ** 2 + (y - 96) ** 2 <= 30 ** 2, (90, 110, 140, 255),
            (180, 60, 216, 130))
    c.rect(70, 138, 94, 162, (120, 130, 150, 255))
    c.save("Models/Reactor/ReactorPoster.png")


if __name__ == "__main__":
    gui()
    extra()
