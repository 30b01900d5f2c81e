using UnityEngine;

namespace Everbloom
{
    /// <summary>
    /// Screen-space pixel displacement of the frame the main camera rendered, on the built-in
    /// render pipeline. The mod ships no shader, so the bottom band of the frame is redrawn from a
    /// downscaled copy as thin horizontal strips, each shifted sideways by moving sine waves.
    /// EverbloomPlugin adds it to the camera, switches it on and off, and passes the settings in
    /// every frame through SetParameters.
    /// </summary>
    public sealed class ScreenSpaceOpticalDistortion : MonoBehaviour
    {
        // The largest horizontal shift, as a fraction of the frame width, reached at strength 1.
        private const float MaxShift = 0.02f;
        // Strip height in destination pixels; one strip per few rows keeps the draw count low.
        private const float StripHeight = 4f;

        private float _strength;
        private float _speed = 1f;
        private float _waveSize = 1f;
        private float _area = 0.55f;
        private float _quality = 0.4f;

        public void SetParameters(float strength, float speed, float waveSize, float area, float quality)
        {
            _strength = strength;
            _speed = speed;
            _waveSize = waveSize;
            _area = area;
            _quality = quality;
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Blit makes its destination the active target, so the caller's target is kept first.
            RenderTexture previous = RenderTexture.active;
            // The frame always reaches the destination unchanged first. The band is then drawn
            // over it, so everything above the band stays as rendered.
            Graphics.Blit(source, destination);
            if (_strength <= 0.001f) return;

            // The copy is made at the processing scale. Bilinear filtering softens the upscale
            // back to full size, which is the quality trade-off the setting describes.
            RenderTexture copy = RenderTexture.GetTemporary(
                Mathf.Max(1, Mathf.RoundToInt(source.width * _quality)),
                Mathf.Max(1, Mathf.RoundToInt(source.height * _quality)));
            copy.filterMode = FilterMode.Bilinear;
            Graphics.Blit(source, copy);

            RenderTexture.active = destination;
            // The destination is null when the camera renders to the screen, so the size comes
            // from the source, which matches it.
            float width = source.width;
            float height = source.height;
            GL.PushMatrix();
            // Pixel coordinates with the origin at the upper left, as DrawTexture's screen rect is.
            GL.LoadPixelMatrix(0f, width, height, 0f);

            float bandHeight = height * _area;
            float time = Time.unscaledTime * _speed;
            // Higher WaveSize stretches the wavelength, giving broader, slower bends.
            float frequency = 1f / _waveSize;

            // y counts up from the bottom of the frame, as the source rect does.
            for (float y = 0f; y < bandHeight; y += StripHeight)
            {
                float stripHeight = Mathf.Min(StripHeight, bandHeight - y);
                // v is the strip's centre as a fraction of the frame height, from the bottom.
                float v = (y + stripHeight * 0.5f) / height;
                // The shift fades to nothing towards the band's top edge, so no seam shows where
                // the displaced band meets the untouched frame above it.
                float fade = 1f - Mathf.SmoothStep(0f, 1f, v / _area);
                // Two sines of different frequency and direction keep the bends irregular. Their
                // weights add up to 1, so the shift never exceeds Strength × MaxShift.
                float wave = Mathf.Sin(v * 38f * frequency + time * 2.3f) * 0.65f
                    + Mathf.Sin(v * 91f * frequency - time * 3.7f) * 0.35f;
                float offset = wave * _strength * MaxShift * fade;

                Graphics.DrawTexture(
                    new Rect(0f, height - y - stripHeight, width, stripHeight),
                    copy,
                    new Rect(offset, y / height, 1f, stripHeight / height),
                    0, 0, 0, 0);
            }

            GL.PopMatrix();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(copy);
        }
    }
}
