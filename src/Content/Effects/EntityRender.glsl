// Draws a frame, hiding the pixels that the mask covers (white) and darkening where the shadow is dark.
uniform sampler2D ps_s0;
uniform sampler2D mask;
uniform sampler2D shadow;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    vec4 c = texture2D(ps_s0, vTexCoord0.xy);
    float hidden = texture2D(mask, vTexCoord0.xy).x;
    float light = 0.6 + 0.4 * texture2D(shadow, vTexCoord0.xy).x;
    gl_FragColor = vec4(c.xyz * light, c.w) * (1.0 - hidden) * vFrontColor;
}
