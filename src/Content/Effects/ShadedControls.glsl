// The controls' effect (Effects/ShadedControls.xnb), OpenGL pixel shaders run after
// SpriteBatch's own vertex shader. pack_effect.py splits this file at the "//// SHADER" lines and
// packs it as MonoGame OpenGL MGFX, since mgfxc cannot run on Linux.
// Uniforms: ps_uniforms_vec4[0] = (xOpacity, xHovering, unused, unused).
// Textures come premultiplied (SpriteBatch draws with BlendState.AlphaBlend), so opacity scales
// rgb and alpha alike.

//// SHADER PictureBox
// Technique ShadedControlsPictureBox: the SpriteBatch texture (slot 0, parameter
// colorMapTexture) times the sprite colour times xOpacity.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor * ps_uniforms_vec4[0].x;
}

//// SHADER PictureButton
// Technique ShadedControlsPictureButton: colorMapTexture (slot 1) mixed toward
// secondaryColorMapTexture (slot 2) by xHovering, times the sprite colour and xOpacity.
// Slot 0 is left to SpriteBatch, which always puts the drawn (normal) texture there; reading
// slots 1 and 2 makes the pressed texture show when code sets both parameters to it.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s1;
uniform sampler2D ps_s2;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 normalColor = texture2D(ps_s1, vTexCoord0.xy);
    vec4 hoverColor = texture2D(ps_s2, vTexCoord0.xy);
    float hovering = clamp(ps_uniforms_vec4[0].y, 0.0, 1.0);
    gl_FragColor = mix(normalColor, hoverColor, hovering) * vFrontColor * ps_uniforms_vec4[0].x;
}
