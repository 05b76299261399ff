/*
 * Builds a static list of Stat descriptors once, when the type is first loaded. It takes every
 * concrete StatHandler subclass in the executing assembly whose attribute's product code matches
 * the running product or is None. Each descriptor copies Id, Kind and Title from the attribute and
 * records the handler type; no handler is created here.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

using BRIREVAN.Products;

namespace BRIREVAN.Stats {
  /// <summary>
  /// A stat handler factory
  /// </summary>
  public class StatHandlerFactory {
    /// <summary>
    /// Static Stat Settings list
    /// </summary>
    public static List<Stat> stats;

    /// <summary>
    /// Static constructor
    /// </summary>
    static StatHandlerFactory() {

      stats = new List<Stat>();

      // The query is lazy, so it runs inside the foreach. A concrete handler with no
      // StatHandlerAttribute throws on attributes[0]; the catch logs it, and stats keeps only the
      // entries added before that point.
      try {
        // Find all stat handlers in this assembly
        var statHandlerTypes = Assembly.GetExecutingAssembly().GetTypes().Where(type => typeof(StatHandler).IsAssignableFrom(type))
          .Where(type => !type.IsAbstract && !type.IsInterface)
          .Select(type => new { type, attributes = type.GetCustomAttributes(typeof(StatHandlerAttribute), false) })
          .Select(a => new { a, attribute = a.attributes[0] as StatHandlerAttribute })
          .Select(a => new { type = a.a.type, id = a.attribute.Id, productCode = a.attribute.ProductCode, a.attribute.Kind, a.attribute.Title })
          .Where(s => s.productCode == Product.ProductCode || s.productCode == ProductCode.None);

        foreach (var stat in statHandlerTypes) {
          stats.Add(
            new Stat {
              Id = stat.id,
              StatHandlerType = stat.type,
              Kind = stat.Kind,
              Title = stat.Title
            }
          );
        }
      }
      catch (Exception exception) {
        Log.Error(string.Format("StatHandlerFactory() failed with {0}", exception.ToString()));
      }
    }
  }
}
