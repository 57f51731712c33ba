using System;

namespace Microsoft.Xbox
{
  internal class HR
  {
    // Macro to detect success HRESULTS
    internal static bool SUCCEEDED(Int32 hr)
    {
      // Only the sign matters: zero and positive codes count as success.
      return (hr >= 0);
    }

    // Macro to detect failure HRESULTS
    internal static bool FAILED(Int32 hr)
    {
      return (hr < 0);
    }
  }
}
