/*
 * Holds a reflected property together with a non-generic comparer, both fixed by the constructor
 * since the setters are private.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TELDERIA.UI
{
   public class ComparableProperty
   {
      public ComparableProperty(PropertyInfo pi, IComparer comparer)
      {
         Property = pi;
         Comparer = comparer;
      }

      public PropertyInfo Property { get; private set; }
      public IComparer Comparer { get; private set; }
   }
}
