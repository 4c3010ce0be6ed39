// Replaces each colour of the palette's row 0 by the same entry of row palette_index.
uniform vec4 ps_uniforms_vec4[2];
#define palette_count int(ps_uniforms_vec4[0].x)
#define palette_index int(ps_uniforms_vec4[1].x)
uniform sampler2D ps_s0;
uniform sampler2D palette;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    vec4 c = texture2D(ps_s0, vTexCoord0.xy);
    float rows = float(palette_count);
    float row = float(palette_index);
    vec4 result = c;

    for (int i = 0; i < 16; i++)
    {
        float u = (float(i) + 0.5) / 16.0;

        if (distance(texture2D(palette, vec2(u, 0.5 / rows)).xyz * c.w, c.xyz) < 0.03)
            result = vec4(texture2D(palette, vec2(u, (row + 0.5) / rows)).xyz * c.w, c.w);
    }

    gl_FragColor = result * vFrontColor;
}
