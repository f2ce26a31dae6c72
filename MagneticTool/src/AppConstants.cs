/*
 * Defines the "app" scope value that the HTTP handler reports.
 */
namespace MagneticTool
{
  public static class AppConstants
  {
    public const string Scope = "app";
  }
}
