// Paints every opaque pixel white.
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
varying vec4 vFrontColor;

void main()
{
    gl_FragColor = vec4(texture2D(ps_s0, vTexCoord0.xy).w);
}
