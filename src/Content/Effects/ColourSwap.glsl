// Recolours the coloured (not grey) pixels to (r, g, b), keeping their brightness.
uniform vec4 ps_uniforms_vec4[3];
#define r ps_uniforms_vec4[0].x
#define g ps_uniforms_vec4[1].x
#define b ps_uniforms_vec4[2].x
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    vec4 c = texture2D(ps_s0, vTexCoord0.xy);

    if (abs(c.x - c.y) < 0.02 && abs(c.y - c.z) < 0.02)
        gl_FragColor = c * vFrontColor;
    else
        gl_FragColor = vec4(vec3(r, g, b) * max(c.x, max(c.y, c.z)), c.w) * vFrontColor;
}
