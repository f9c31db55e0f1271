/*
 * Float constants for pi, half pi and two pi, grouped in one static class.
 */
using UnityEngine;

namespace PoissonDiskGen {
  public static class MathHelper {
    
    // Constants.
    public const float Pi    = 3.14159265f;
    public const float HalfPi    = Pi / 2;
    public const float TwoPi = Pi * 2;
  }
}
