#!/usr/bin/env python3
"""Packs ShadedControls.glsl into ShadedControls.xnb: MonoGame 3.8 OpenGL MGFX (version 10)
inside an XNB for Content.Load<Effect>. Python 3 standard library only; run from anywhere.
"""
import os
import struct
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))


def s7(n):
    """7-bit encoded integer, as BinaryWriter.Write7BitEncodedInt."""
    out = bytearray()
    while n >= 0x80:
        out.append((n & 0x7f) | 0x80)
        n >>= 7
    out.append(n)
    return bytes(out)


def string(text):
    data = text.encode("utf-8")
    return s7(len(data)) + data


def u8(v): return struct.pack("<B", v)
def i16(v): return struct.pack("<h", v)
def u16(v): return struct.pack("<H", v)
def i32(v): return struct.pack("<i", v)
def f32(v): return struct.pack("<f", v)
def boolean(v): return u8(1 if v else 0)


# Parameters: (class, type, name, rows, columns, default floats). Class 0 scalar, 1 vector,
# 3 object; type 3 float, 7 Texture2D.
PARAMS = [
    (1, 3, "xScale", 1, 2, [0.0, 0.0]),
    (1, 3, "xPosition", 1, 2, [0.0, 0.0]),
    (0, 3, "xOpacity", 1, 1, [1.0]),
    (0, 3, "xHovering", 1, 1, [0.0]),
    (3, 7, "colorMapTexture", 0, 0, []),
    (3, 7, "secondaryColorMapTexture", 0, 0, []),
]
P = {p[2]: i for i, p in enumerate(PARAMS)}


def shaders_from_glsl():
    """Returns {name: source} from the "//// SHADER name" sections of the .glsl file."""
    with open(os.path.join(HERE, "ShadedControls.glsl"), encoding="utf-8") as f:
        text = f.read()
    parts = {}
    for chunk in text.split("//// SHADER ")[1:]:
        name, _, body = chunk.partition("\n")
        parts[name.strip()] = body.strip() + "\n"
    return parts


def mgfx():
    glsl = shaders_from_glsl()
    out = bytearray()
    # Constant buffer 0: ps_uniforms_vec4[1] = (xOpacity, xHovering, -, -).
    out += i32(1)
    out += string("ps_uniforms_vec4") + i16(16) + i32(2)
    out += i32(P["xOpacity"]) + u16(0)
    out += i32(P["xHovering"]) + u16(4)
    # Pixel shaders: (GLSL, [(texture slot, GLSL sampler name, parameter)]).
    shaders = [
        (glsl["PictureBox"], [(0, "ps_s0", P["colorMapTexture"])]),
        (glsl["PictureButton"], [(1, "ps_s1", P["colorMapTexture"]),
                                 (2, "ps_s2", P["secondaryColorMapTexture"])]),
    ]
    out += i32(len(shaders))
    for source, samplers in shaders:
        code = source.encode("utf-8")
        out += boolean(False) + i32(len(code)) + code
        out += u8(len(samplers))
        for slot, name, param in samplers:
            # type 0 = 2D, texture slot, sampler slot, no sampler state, name, parameter index
            out += u8(0) + u8(slot) + u8(slot) + boolean(False) + string(name) + u8(param)
        out += u8(1) + u8(0)  # uses constant buffer 0
        out += u8(0)  # no vertex attributes in a pixel shader
    out += i32(len(PARAMS))
    for cls, typ, name, rows, cols, data in PARAMS:
        out += u8(cls) + u8(typ) + string(name) + string("") + i32(0)
        out += u8(rows) + u8(cols) + i32(0) + i32(0)
        for v in data:
            out += f32(v)
    # Techniques: one pass each, SpriteBatch's vertex shader (-1), no render states.
    techniques = [("ShadedControlsPictureBox", 0), ("ShadedControlsPictureButton", 1)]
    out += i32(len(techniques))
    for name, pixel in techniques:
        out += string(name) + i32(0) + i32(1)
        out += string("P0") + i32(0) + i32(-1) + i32(pixel)
        out += boolean(False) + boolean(False) + boolean(False)
    out += b"MGFX"
    key = zlib.crc32(bytes(out)) & 0x7fffffff  # the effect cache key, unique per content
    return b"MGFX" + u8(10) + u8(0) + i32(key) + bytes(out)


def xnb(payload):
    body = s7(1) + string("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework") + i32(0)
    body += s7(0) + s7(1) + i32(len(payload)) + payload
    head = b"XNBd" + u8(5) + u8(0)
    return head + i32(len(head) + 4 + len(body)) + body


if __name__ == "__main__":
    with open(os.path.join(HERE, "ShadedControls.xnb"), "wb") as f:
        f.write(xnb(mgfx()))
