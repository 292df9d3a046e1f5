/*
 * Represents one row of a three-column table editor. It holds an x, y and z
 * FormatterNumberWithDispAttr with fixed starting ranges, units and steps, plus a selection flag.
 * CreateLine builds the columns from the stored initial values, and SetColumnAttribute later
 * reshapes ranges, steps, units and formatting from table metadata. CompareTo orders rows by the
 * column chosen at construction.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	public class InternalTableEditorPointCell : IInternalTableEditorPoint,IComparable,IReadOnlyInternalTableEditorPoint
	{
		FormatterNumberWithDispAttr x;
		FormatterNumberWithDispAttr y;
		FormatterNumberWithDispAttr z;
		bool selected;
		SortKeyColumnNo m_sortKeyColumnNo;

		// The initial values are kept so that CreateLine can rebuild the columns.
		decimal xInitialValue;
		decimal yInitialValue;
		decimal zInitialValue;

		/// <summary>
		/// Starts all three columns at 0 and leaves the sort key unset.
		/// </summary>
		internal InternalTableEditorPointCell()
		{
			initialize(0,0,0);
		}
		internal InternalTableEditorPointCell(double x, double y, double z, SortKeyColumnNo sortKeyColumnNo)
		{
			initialize(x,y,z);
			m_sortKeyColumnNo = sortKeyColumnNo;
		}
		void initialize(double x, double y, double z)
		{
			// These casts throw OverflowException for NaN, infinity or magnitudes beyond decimal's
			// range.
			xInitialValue = (decimal)x;
			yInitialValue = (decimal)y;
			zInitialValue = (decimal)z;
            
			CreateLine();
		}
        
		/// <summary>
		/// Replaces all three column objects. Settings applied by SetColumnAttribute, values
		/// written since, and handlers subscribed to the old columns are all dropped, and selection
		/// is cleared. Each column starts at its initial value, which also becomes its default.
		/// </summary>
		public void CreateLine()
		{
			x = new 
				FormatterNumberWithDispAttr((double)xInitialValue, (double)xInitialValue, -1e8, 1e8, UnitsType.Hz, 
				MetricPrefix.Auto, RoundMode.Decimal, 3, IncrementPolicySet.Fine, 1e4, 1e6, "x");
			y = new 
				FormatterNumberWithDispAttr((double)yInitialValue, (double)yInitialValue, -200, 100, UnitsType.dB, 
				MetricPrefix.Auto, RoundMode.Decimal, 1, IncrementPolicySet.Fine, 10, 1, "y");
			z = new 
				FormatterNumberWithDispAttr((double)zInitialValue, (double)zInitialValue, -180, 180, UnitsType.deg, 
				MetricPrefix.Auto, RoundMode.Decimal, 3, IncrementPolicySet.Fine, 10, 1, "z");
			selected = false;
		}
		INumericParameter IInternalTableEditorPoint.X
		{
			get
			{
				return x;
			}
		}
		INumericParameter IInternalTableEditorPoint.Y
		{
			get
			{
				return y;
			}
		}
		INumericParameter IInternalTableEditorPoint.Z
		{
			get
			{
				return z;
			}
		}
		public bool Selected
		{
			get
			{
				return selected;
			}
		}
		
		INumericParameter IReadOnlyInternalTableEditorPoint.X
		{
			get
			{
				return x;
			}
		}
		INumericParameter IReadOnlyInternalTableEditorPoint.Y
		{
			get
			{
				return y;
			}
		}
		INumericParameter IReadOnlyInternalTableEditorPoint.Z
		{
			get
			{
				return z;
			}
		}
		
		public void Select(bool selected)
		{
			this.selected = selected;
		}
		/// <summary>
		/// NumberColumns sets how many columns are reshaped: with 2, x and y change and z keeps its
		/// CreateLine settings.
		/// </summary>
		public void SetColumnAttribute(ITableInformation metaData)
		{
			if (metaData.NumberColumns > 0)
			{
				setOneColumnAttribute(x, metaData.Val1Information, "x");
			}
			if (metaData.NumberColumns > 1)
			{
				setOneColumnAttribute(y, metaData.Val2Information, "y");
			}
			if (metaData.NumberColumns > 2)
			{
				setOneColumnAttribute(z, metaData.Val3Information, "z");
			}
		}
		/// <summary>
		/// obj must implement IInternalTableEditorPoint; otherwise p is null and the member access
		/// throws NullReferenceException. Only this row's sort key is consulted, and any key other
		/// than SecondColumn or ThirdColumn compares x. A NaN compares equal to everything.
		/// </summary>
		public int CompareTo(object obj)
		{
			IInternalTableEditorPoint p = obj as IInternalTableEditorPoint;
			if(m_sortKeyColumnNo == SortKeyColumnNo.SecondColumn)
			{
				if (y.Value > p.Y.Value) 
					return 1;
				if (y.Value < p.Y.Value) 
					return -1;
				return 0;
			}
			else if(m_sortKeyColumnNo == SortKeyColumnNo.ThirdColumn)
			{
				if (z.Value > p.Z.Value) 
					return 1;
				if (z.Value < p.Z.Value) 
					return -1;
				return 0;
			}
			else
			{
				if (x.Value > p.X.Value) 
					return 1;
				if (x.Value < p.X.Value) 
					return -1;
				return 0;
			}
		}
		/// <summary>
		/// The step comes from the range span divided by 100. With min -200 and max 100 the span
		/// gives 3, which is below 10, so the column becomes Fine with step 0.3. With 0 to 1234 it
		/// gives 12.34, so the column becomes Coarse with step 12 after truncation. Max is written
		/// before Min, and digits are fixed at 3.
		/// </summary>
		private void setOneColumnAttribute(FormatterNumberWithDispAttr targetColumn, IValueInformation targetValInfo, string shortName)
		{
			double coarseInc;
			if ( (coarseInc = getCoarseIncrement(targetValInfo)) >= 10)
			{
				targetColumn.PolicySet = IncrementPolicySet.Coarse;
				if ( (int)coarseInc == 0)
					coarseInc = 1;
				targetColumn.FixedIncrementSizeCoarse = (int)coarseInc;
			}
			else
			{
				targetColumn.PolicySet = IncrementPolicySet.Fine;
				targetColumn.FixedIncrementSizeFine = coarseInc/10;
			}
			targetColumn.Max = targetValInfo.Maximum;
			targetColumn.Min = targetValInfo.Minimum;
			targetColumn.NumberDigits = 3;
			targetColumn.RoundingMode = targetValInfo.RoundingMode;
			targetColumn.UnitsPrefix = targetValInfo.UnitsPrefix;
			targetColumn.UType = targetValInfo.Units;
			targetColumn.ShortLongName = shortName;
		}
		private double getCoarseIncrement(IValueInformation extractMaxMin)
		{
			double diff = extractMaxMin.Maximum - extractMaxMin.Minimum;
			return diff/100;
		}
	}
}
