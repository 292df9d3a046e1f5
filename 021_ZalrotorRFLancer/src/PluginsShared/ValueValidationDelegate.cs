using System;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary> 
    /// Delegate for value validation.  Used when setting a numerical property to make sure it meets certain conditions.
    /// Used only in UI code that isn't FX-Cop validated. 
    /// </summary> 
    /// <param name="x"></param> 
    /// <returns></returns> 
    public delegate bool ValueValidationDelegate(double x);
}
