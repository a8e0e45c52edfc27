using System;
using System.Collections.Generic;

namespace EVVEVAN.WCMS.Web.Mvc
{
  public class WildCardEqualityComparer : IEqualityComparer<string>
  {
    public bool Equals(string x, string y)
    {
      // Either side being * matches anything, so this equality is not transitive.
      if (x == "*" || y == "*")
        return true;
      return string.Equals(x, y);
    }

    public int GetHashCode(string obj)
    {
      // One hash for every string, since "*" equals them all.
      return 0;
    }
  }
}
