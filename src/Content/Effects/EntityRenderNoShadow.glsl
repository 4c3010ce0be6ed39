// Draws a frame, hiding the pixels that the mask covers (white).
uniform sampler2D ps_s0;
uniform sampler2D mask;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    vec4 c = texture2D(ps_s0, vTexCoord0.xy);
    float hidden = texture2D(mask, vTexCoord0.xy).x;
    gl_FragColor = c * (1.0 - hidden) * vFrontColor;
}
