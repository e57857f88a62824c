/*
 * Converts screen pixels to inches and back by the reported DPI, which falls back to 150 outside
 * 25 to 1000.
 */
using UnityEngine;
public static class PhysicalScreen {
  public static float dpi {
    get {
      var result = Screen.dpi;
      if (result < 25 || result > 1000) {
        // Set default value in case the dpi can't be detected.
        result = 150;
      }
      return result;
    }
  }
  public static float WidthInches {
    get { return Screen.width / dpi; }
  }
  public static float HeightInches {
    get { return Screen.height / dpi; }
  }
  public static float DiagonalInches {
    // Pixel diagonal by Pythagoras: 1920 by 1080 at 150 dpi gives about 14.7 inches.
    get { return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi; }
  }
  public static float InchToPixels(float inch) {
    return inch * dpi;
  }
};
