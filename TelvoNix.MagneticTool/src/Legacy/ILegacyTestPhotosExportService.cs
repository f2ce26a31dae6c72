/*
 * Declares a check for legacy test photos and the path of their export.
 */
namespace TelvoNix.MagneticTool.Legacy
{
    public interface ILegacyTestPhotosExportService
    {
        string GetLegacyPhotosFilePath();

        bool IsLegacyPhotosAvailable();
    }
}
