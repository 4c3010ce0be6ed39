// Cuts the working shadow (dark where shadows fall) by the shadow mask (white where nothing receives them).
uniform sampler2D ps_s0;
uniform sampler2D mask;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    float receive = 1.0 - texture2D(mask, vTexCoord0.xy).x;
    float dark = 1.0 - texture2D(ps_s0, vTexCoord0.xy).x;
    gl_FragColor = vec4(vec3(1.0 - dark * receive), 1.0);
}
