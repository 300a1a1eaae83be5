#!/usr/bin/env python3
"""Writes the blank placeholder models (plain boxes, quads, a half pipe and spheres).

Python 3 standard library only. Run from anywhere: python3 make_models.py
OBJ files get one `o mesh_...` object per mesh (the object name becomes the mesh name) and a
.mtl with one flat diffuse colour per mesh. Faces are counter-clockwise seen from the side
their normal points to (the importer flips them to XNA's clockwise front faces).
ReactorSpawnPoints is Collada, because each spawn point is read from its mesh's bone transform
and OBJ has no node transforms.
World: the Reactor room is x, z in [-10, 10], y in [-1, 7]; +Z is forward for the player unit.
"""
import math
import os

HERE = os.path.dirname(os.path.abspath(__file__))

ROOM_MIN = (-10.0, -1.0, -10.0)
ROOM_MAX = (10.0, 7.0, 10.0)
BOX01_MIN = (-4.75, -1.0, -3.75)  # a 1.5 box standing on the floor
BOX01_MAX = (-3.25, 0.5, -2.25)
TUBE_AXIS_X, TUBE_AXIS_Y, TUBE_RADIUS, TUBE_SEGMENTS = 10.0, 2.0, 3.0, 8
SPAWNS = [(-6.0, -0.8, -6.0), (5.0, -0.8, -6.0), (-6.0, -0.8, 6.0), (5.0, -0.8, 6.0)]


class Mesh:
    """Triangles with per-vertex normals; quads are split into two triangles."""

    def __init__(self, name, material):
        self.name, self.material = name, material
        self.tris = []  # [(p, n), (p, n), (p, n)]

    def tri(self, a, b, c, na, nb=None, nc=None):
        self.tris.append(((a, na), (b, nb or na), (c, nc or na)))

    def quad(self, a, b, c, d, n):
        """a, b, c, d counter-clockwise seen from the side n points to."""
        self.tri(a, b, c, n)
        self.tri(a, c, d, n)


def box(mesh, lo, hi, inward=False):
    """Axis-aligned box; faces outward, or inward for a room."""
    x0, y0, z0 = lo
    x1, y1, z1 = hi
    faces = [  # corners CCW seen from outside, outward normal
        ([(x1, y0, z0), (x1, y1, z0), (x1, y1, z1), (x1, y0, z1)], (1, 0, 0)),
        ([(x0, y0, z1), (x0, y1, z1), (x0, y1, z0), (x0, y0, z0)], (-1, 0, 0)),
        ([(x0, y1, z0), (x0, y1, z1), (x1, y1, z1), (x1, y1, z0)], (0, 1, 0)),
        ([(x0, y0, z1), (x0, y0, z0), (x1, y0, z0), (x1, y0, z1)], (0, -1, 0)),
        ([(x0, y0, z1), (x1, y0, z1), (x1, y1, z1), (x0, y1, z1)], (0, 0, 1)),
        ([(x1, y0, z0), (x0, y0, z0), (x0, y1, z0), (x1, y1, z0)], (0, 0, -1)),
    ]
    for corners, n in faces:
        if inward:
            corners = corners[::-1]
            n = tuple(-v for v in n)
        mesh.quad(*corners, n)


def half_pipe(mesh):
    """Half cylinder along z on the x = +10 wall: axis (10, 2), radius 3, touching the floor.
    Its outside faces the room."""
    z0, z1 = ROOM_MIN[2], ROOM_MAX[2]
    angles = [math.pi / 2 + math.pi * i / TUBE_SEGMENTS for i in range(TUBE_SEGMENTS + 1)]
    for i in range(TUBE_SEGMENTS):
        a0, a1 = angles[i], angles[i + 1]
        n0 = (math.cos(a0), math.sin(a0), 0.0)
        n1 = (math.cos(a1), math.sin(a1), 0.0)
        p0 = lambda z: (TUBE_AXIS_X + TUBE_RADIUS * n0[0], TUBE_AXIS_Y + TUBE_RADIUS * n0[1], z)
        p1 = lambda z: (TUBE_AXIS_X + TUBE_RADIUS * n1[0], TUBE_AXIS_Y + TUBE_RADIUS * n1[1], z)
        # Angle grows from top to bottom, so (p0, z1) -> (p0, z0) -> (p1, z0) is CCW from the room.
        mesh.tri(p0(z1), p0(z0), p1(z0), n0, n0, n1)
        mesh.tri(p0(z1), p1(z0), p1(z1), n0, n1, n1)


def sphere(mesh, radius, slices, stacks, centre=(0.0, 0.0, 0.0)):
    def point(i, j):
        theta = math.pi * j / stacks  # 0 at the top
        phi = 2 * math.pi * i / slices
        n = (math.sin(theta) * math.cos(phi), math.cos(theta), -math.sin(theta) * math.sin(phi))
        return tuple(centre[k] + radius * n[k] for k in range(3)), n

    for j in range(stacks):
        for i in range(slices):
            a, na = point(i, j)
            b, nb = point(i, j + 1)
            c, nc = point(i + 1, j + 1)
            d, nd = point(i + 1, j)
            if j != 0:
                mesh.tri(a, b, d, na, nb, nd)
            if j != stacks - 1:
                mesh.tri(b, c, d, nb, nc, nd)


def disc(mesh, centre, radius, segments, normal_z):
    """Flat disc in the plane z = centre.z, facing +Z (normal_z = 1) or -Z (normal_z = -1)."""
    cx, cy, cz = centre
    n = (0.0, 0.0, float(normal_z))
    for i in range(segments):
        a0 = 2 * math.pi * i / segments
        a1 = 2 * math.pi * (i + 1) / segments
        p0 = (cx + radius * math.cos(a0), cy + radius * math.sin(a0), cz)
        p1 = (cx + radius * math.cos(a1), cy + radius * math.sin(a1), cz)
        if normal_z > 0:
            mesh.tri(centre, p0, p1, n)
        else:
            mesh.tri(centre, p1, p0, n)


def fmt(v):
    return " ".join("%.6g" % x for x in v)


def write_obj(rel, meshes, materials):
    """materials: {name: (r, g, b)}"""
    path = os.path.join(HERE, rel)
    base = os.path.splitext(os.path.basename(path))[0]
    with open(os.path.splitext(path)[0] + ".mtl", "w") as f:
        for name, kd in materials.items():
            f.write("newmtl %s\nKa 0 0 0\nKd %s\nKs 0.1 0.1 0.1\nNs 16\nd 1\nillum 2\n\n" % (name, fmt(kd)))
    lines = ["# Blank placeholder model written by make_models.py", "mtllib %s.mtl" % base]
    vs, vns = {}, {}  # shared positions and normals, OBJ indices from 1

    def index(table, prefix, v):
        key = fmt(v)
        if key not in table:
            table[key] = len(table) + 1
            lines.append("%s %s" % (prefix, key))
        return table[key]

    for m in meshes:
        lines.append("o %s" % m.name)
        lines.append("usemtl %s" % m.material)
        faces = []
        for tri in m.tris:
            faces.append("f " + " ".join("%d//%d" % (index(vs, "v", p), index(vns, "vn", n)) for p, n in tri))
        lines.extend(faces)
    with open(path, "w") as f:
        f.write("\n".join(lines) + "\n")


def write_spawn_dae(rel):
    """Collada with one node per spawn point: a small cube (local) under a translation."""
    cube = Mesh("cube", "none")
    box(cube, (-0.2, -0.2, -0.2), (0.2, 0.2, 0.2))
    pos = [c for tri in cube.tris for p, n in tri for c in p]
    nrm = [c for tri in cube.tris for p, n in tri for c in n]
    count = len(cube.tris) * 3
    idx = " ".join("%d %d" % (i, i) for i in range(count))
    nodes = "\n".join(
        '      <node id="mesh_Spawn%d" name="mesh_Spawn%d" type="NODE">\n'
        '        <translate sid="location">%s</translate>\n'
        '        <instance_geometry url="#spawn_cube"/>\n'
        '      </node>' % (i + 1, i + 1, fmt(p)) for i, p in enumerate(SPAWNS))
    text = """<?xml version="1.0" encoding="utf-8"?>
<!-- Blank placeholder spawn points written by make_models.py: one small cube per spawn point. -->
<COLLADA xmlns="http://www.collada.org/2005/11/COLLADASchema" version="1.4.1">
  <asset>
    <unit name="meter" meter="1"/>
    <up_axis>Y_UP</up_axis>
  </asset>
  <library_geometries>
    <geometry id="spawn_cube" name="spawn_cube">
      <mesh>
        <source id="spawn_cube-positions">
          <float_array id="spawn_cube-positions-array" count="%(pc)d">%(pos)s</float_array>
          <technique_common>
            <accessor source="#spawn_cube-positions-array" count="%(vc)d" stride="3">
              <param name="X" type="float"/><param name="Y" type="float"/><param name="Z" type="float"/>
            </accessor>
          </technique_common>
        </source>
        <source id="spawn_cube-normals">
          <float_array id="spawn_cube-normals-array" count="%(pc)d">%(nrm)s</float_array>
          <technique_common>
            <accessor source="#spawn_cube-normals-array" count="%(vc)d" stride="3">
              <param name="X" type="float"/><param name="Y" type="float"/><param name="Z" type="float"/>
            </accessor>
          </technique_common>
        </source>
        <vertices id="spawn_cube-vertices">
          <input semantic="POSITION" source="#spawn_cube-positions"/>
        </vertices>
        <triangles count="%(tc)d">
          <input semantic="VERTEX" source="#spawn_cube-vertices" offset="0"/>
          <input semantic="NORMAL" source="#spawn_cube-normals" offset="1"/>
          <p>%(idx)s</p>
        </triangles>
      </mesh>
    </geometry>
  </library_geometries>
  <library_visual_scenes>
    <visual_scene id="Scene" name="Scene">
%(nodes)s
    </visual_scene>
  </library_visual_scenes>
  <scene>
    <instance_visual_scene url="#Scene"/>
  </scene>
</COLLADA>
""" % dict(pc=len(pos), vc=count, tc=len(cube.tris), pos=fmt(pos), nrm=fmt(nrm), idx=idx, nodes=nodes)
    with open(os.path.join(HERE, rel), "w") as f:
        f.write(text)


def reactor():
    room = Mesh("mesh_Room", "Room")
    box(room, ROOM_MIN, ROOM_MAX, inward=True)
    tube = Mesh("mesh_Tube", "Tube")
    half_pipe(tube)
    box01 = Mesh("mesh_Box01", "Box01")
    box(box01, BOX01_MIN, BOX01_MAX)
    shadows = Mesh("mesh_Shadows", "Shadows")
    y = ROOM_MIN[1] + 0.01
    x0, z0, x1, z1 = BOX01_MIN[0] - 0.4, BOX01_MIN[2] - 0.4, BOX01_MAX[0] + 0.4, BOX01_MAX[2] + 0.4
    shadows.quad((x0, y, z1), (x1, y, z1), (x1, y, z0), (x0, y, z0), (0, 1, 0))
    space = Mesh("mesh_SpaceShield", "SpaceShield")  # thin panel just under the ceiling
    box(space, (-9.0, 6.85, -9.0), (6.5, 6.9, 9.0))
    shield = Mesh("mesh_ReactorShield", "ReactorShield")  # thin panel before the back wall
    box(shield, (-6.0, 0.0, -9.9), (4.0, 5.0, -9.85))
    write_obj("Models/Reactor/Reactor.obj", [room, tube, box01, shadows, space, shield], {
        "Room": (0.42, 0.45, 0.5), "Tube": (0.75, 0.55, 0.25), "Box01": (0.35, 0.6, 0.35),
        "Shadows": (0.08, 0.08, 0.1), "SpaceShield": (0.1, 0.2, 0.45), "ReactorShield": (0.15, 0.45, 0.3)})

    skin_room = Mesh("mesh_Room", "Skin")
    box(skin_room, ROOM_MIN, ROOM_MAX, inward=True)
    skin_box = Mesh("mesh_Box01", "Skin")
    box(skin_box, BOX01_MIN, BOX01_MAX)
    write_obj("Models/Reactor/ReactorCollisionSkin.obj", [skin_room, skin_box], {"Skin": (0.5, 0.5, 0.5)})

    skin_tube = Mesh("mesh_Tube", "Skin")
    half_pipe(skin_tube)
    write_obj("Models/Reactor/TubesCollisionSkin.obj", [skin_tube], {"Skin": (0.5, 0.5, 0.5)})

    write_spawn_dae("Models/Reactor/ReactorSpawnPoints.dae")


def player_unit():
    body = Mesh("mesh_Body", "Body")
    box(body, (-0.125, 0.09, -0.1), (0.125, 0.19, 0.1))
    ball = Mesh("mesh_Ball", "Ball")
    sphere(ball, 0.115, 16, 10)
    lens = Mesh("mesh_Lens", "Lens")
    disc(lens, (0.0, 0.14, 0.102), 0.035, 12, 1)
    write_obj("Models/PlayerUnit.obj", [body, ball, lens], {
        "Body": (0.7, 0.72, 0.78), "Ball": (0.3, 0.34, 0.42), "Lens": (0.2, 0.6, 1.0)})


def primitives():
    b = Mesh("mesh_Box", "Box")
    box(b, (-0.5, -0.5, -0.5), (0.5, 0.5, 0.5))
    write_obj("Models/Primitives/Box.obj", [b], {"Box": (0.6, 0.6, 0.65)})
    s = Mesh("mesh_Sphere", "Sphere")
    sphere(s, 1.0, 12, 8)
    write_obj("Models/Primitives/Sphere.obj", [s], {"Sphere": (0.6, 0.6, 0.65)})


if __name__ == "__main__":
    reactor()
    player_unit()
    primitives()
