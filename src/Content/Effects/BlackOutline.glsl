// Draws a width x height texture with a one pixel black outline (of opacity shadow) around its opaque pixels.
uniform vec4 ps_uniforms_vec4[3];
#define width ps_uniforms_vec4[0].x
#define height ps_uniforms_vec4[1].x
#define shadow ps_uniforms_vec4[2].x
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 c = texture2D(ps_s0, uv);
    vec2 dx = vec2(1.0 / width, 0.0);
    vec2 dy = vec2(0.0, 1.0 / height);
    float near = max(max(texture2D(ps_s0, uv + dx).w, texture2D(ps_s0, uv - dx).w),
                     max(texture2D(ps_s0, uv + dy).w, texture2D(ps_s0, uv - dy).w));

    if (c.w > 0.0)
        gl_FragColor = c * vFrontColor;
    else
        gl_FragColor = vec4(0.0, 0.0, 0.0, near * shadow);
}
