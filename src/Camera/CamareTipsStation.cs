/*
 * Named states for camera tips, covering flash modes and camera modes.
 */
namespace syvinor.Camera
{
    public enum CamareTipsStation
    {
        FlashModeOff,
        FlashModeOn,
        FlashModeAuto,
        CamareModeFace,
        CamareModePrimary,
        CamareModeOpening
    }
}
