using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// Summary description for UnitsCollection.
  /// </summary>
  public abstract class UnitsCollection
  {
    /// <summary>
    /// In every subclass shown, the first item is the bare unit with multiplier 1.
    /// </summary>
    public abstract UnitsItem[] GetUnitsItems();

    /// <summary>
    /// Creates an appropriate instance of this abstract class  
    /// based on unitsType.
    /// </summary>
    /// <param name="unitsType">
    /// Type of units used to create the specific instance of this abstract class.
    /// </param>
    /// <returns>Instance of a class derived from this abstract class.</returns>
    public static UnitsCollection CreateUnitsCollection(UnitsType unitsType)
    {
      // Hz gets k, M and G prefixes; dBm, Sec and dB get m, u and n; any other type gets only the
      // bare unit.
      if (unitsType == UnitsType.Hz)
      {
        // Suffixes are built from the units display name, for example "Hz", "kHz", "MHz" and "GHz".
        return new LargeValuePrefixUnits(AttributedEnum.ToString(unitsType));
      }
      else if (unitsType == UnitsType.dBm ||
        unitsType == UnitsType.s ||
        unitsType == UnitsType.dB)
      { 
        return new SmallValuePrefixUnits(AttributedEnum.ToString(unitsType));
      }
      
      // default to 'NoPrefixUnits'  for everything else
      return new NoPrefixUnits(AttributedEnum.ToString(unitsType));
    }

  } // End of class UnitsCollection.
  

  /// <summary>
  /// Summary description for LargeValuePrefixUnits.
  /// </summary>
  internal class LargeValuePrefixUnits: UnitsCollection
  {
    private UnitsItem[] items;

    public LargeValuePrefixUnits(string unitsString)
    {
      // Items are in ascending multiplier order.
      this.items = new UnitsItem[4];
      this.items[0] = new UnitsItem(unitsString, (double)1.0);
      this.items[1] = new UnitsItem("k" + unitsString, (double)1000.0);
      this.items[2] = new UnitsItem("M" + unitsString, (double)1000000.0);
      this.items[3] = new UnitsItem("G" + unitsString, (double)1000000000.0);
    }
   
    public override UnitsItem[] GetUnitsItems()
    {
      // Returns the stored array itself, so changes a caller makes to it change this collection.
      return this.items;
    }

  }  // End of class LargeValuePrefixUnits.


  /// <summary>
  /// Summary description for SmallValuePrefixUnits.
  /// </summary>
  internal class SmallValuePrefixUnits: UnitsCollection
  {
    private UnitsItem[] items;

    public SmallValuePrefixUnits(string unitsString)
    {
      // Items are in descending multiplier order; "u" is used for the micro prefix.
      this.items = new UnitsItem[4];
      this.items[0] = new UnitsItem(unitsString,(double)1);
      this.items[1] = new UnitsItem("m" + unitsString,(double)0.001);
      this.items[2] = new UnitsItem("u" + unitsString,(double)0.000001);
      this.items[3] = new UnitsItem("n" + unitsString,(double)0.000000001);
    }
   
    public override UnitsItem[] GetUnitsItems()
    {
      return this.items;
    }
  }  // End of class SmallValuePrefixUnits.


  /// <summary>
  /// Summary description for NoPrefixUnits.
  /// </summary>
  internal class NoPrefixUnits: UnitsCollection
  {
    private UnitsItem[] items;

    public NoPrefixUnits(string unitsString)
    {
      // Just one item: the bare unit with multiplier 1.
      this.items = new UnitsItem[1];
      this.items[0] = new UnitsItem(unitsString,(double)1);
    }
   
    public override UnitsItem[] GetUnitsItems()
    {
      return this.items;
    }
  }  // End of class NoPrefixUnits.

}
