using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Parses a typed value whose trailing suffix picks a multiplier from the current units table.
	/// </summary>
	public class ParameterParser
	{
		private double val;
		private String lastValidMultiplier;

		UnitsItem[] unitsItems; 

		private String enteredUnits;

		public ParameterParser()
		{
		}

		public double ParseValue( String text )
		{
			if( unitsItems == null )
			{
				// SetUnits or UnitsItems must be set before parsing.
				throw new FormatException();
			}

			
			String remove = text.Replace(" ", "");

			int numericLength = remove.Length;
			double multiplier = 0;
			
			if( unitsItems.Length <= 1 )
			{
				// With at most one unit, the suffix is not looked up and the multiplier is 1.
				multiplier = 1.0;
			}

			//find if there's any multiplier in the string
			for( int i = 0; i < remove.Length; i++ )
			{
				char t = remove[i];

				// The first character that is not a digit, point or minus starts the suffix.
				// Everything before it is the number.
				if( !Char.IsNumber(t) && Char.ToUpper(t) != '.' && Char.ToUpper(t) != '-' ) 
				{
					numericLength = i;

					if( unitsItems.Length > 1 )
					{
						multiplier = FindMultiplier( remove.Substring( i ) );
					}

					if( multiplier != 0 )
					{
						// The last suffix that matched is remembered, so a later entry with no
						// suffix reuses its multiplier.
						LastValidMultiplier = remove.Substring(i);
					}
					else
					{
						throw new FormatException();
					}
					break;
				}
			}

			// An entry with no digits, such as an empty string or a bare suffix, is rejected.
			if( numericLength == 0 )
			{
				this.enteredUnits = null;
				throw new FormatException();
			}

			if( multiplier == 0 )
			{
				// With no suffix remembered yet, the number is in the bare unit (the first item).
				multiplier = LastValidMultiplier == null ? unitsItems[0].multiplier : FindMultiplier( LastValidMultiplier );
			}

			if( remove != null )
			{
				try
				{
					String numbers = remove.Substring(0, numericLength);
					Value = Double.Parse(numbers) * multiplier;
				}
				catch
				{
					this.enteredUnits = null;
					throw new FormatException();
				}
			}

			return Value;
		}

		public String LastValidMultiplier
		{
			get { return this.lastValidMultiplier; }
			set { lastValidMultiplier = value; }
		}

		public void ToggleSign()
		{
			Value *= -1.0;
		}

		private double FindMultiplier( String text )
		{
			double multiplier = 0;
			// The first letter picks a candidate unit. Any later candidate with the same first
			// letter overrides it. Text longer than the suffix, or any mismatched letter, returns
			// 0 (no match).
			char c = text[0];

			for (int x = 0; x < unitsItems.Length; x++)
			{	
				if (Char.ToUpper(c) == Char.ToUpper(unitsItems[x].suffix[0]) )
				{
					multiplier = unitsItems[x].multiplier; // this works for single units (i.e. V, Hz) and initially for muliple units (i.e. dBm, Ksamples )

					//check it is a complete match
					if( text.Length > unitsItems[x].suffix.Length )
					{
						return 0; //not a complete match
					}
					for( int i = 1; i < text.Length; i++ )
					{
						if( Char.ToUpper(text[i]) != Char.ToUpper(unitsItems[x].suffix[i] ) )
						{
							return 0; // not a complete match
						}
					}
				}
			}

			return multiplier;
		}

		public double Value
		{
			set 
			{ 
				this.val = value; 
			}
			get
			{ 
				return this.val; 
			}
		}

		public void SetUnits( Zalrotor.RF.RSA.Shared.UnitsType unitsType )
		{
			UnitsCollection unitsCollection = UnitsCollection.CreateUnitsCollection( unitsType );
			this.unitsItems = unitsCollection.GetUnitsItems();
		}

		/// <summary>
		/// Returns the rest of the first unit whose suffix begins with the typed units. Example:
		/// typed "k" with a suffix "kHz" gives "Hz".
		/// </summary>
		public String GetSuggestedText( String text )
		{
			String suggestedText = null;
			this.enteredUnits = null;

			// find where the units are located in the text
			String remove = text.Replace(" ", "");
			for( int i = 0; i < remove.Length; i++ )
			{
				char t = remove[i];

				if( !Char.IsNumber(t) && Char.ToUpper(t) != '.' && Char.ToUpper(t) != '-' ) 
				{
					this.enteredUnits = remove.Substring(i); 
					break;
				}
			}

			// find the potential units that the user is entering, so that the suggested text
			// does not overlap
			if( enteredUnits != null )
			{
				for( int i = 0; i < unitsItems.Length; i++ )
				{
					String suffix = unitsItems[i].suffix;
					if( enteredUnits.Length <= suffix.Length )
					{
						if( enteredUnits.ToUpper() == suffix.Substring(0, enteredUnits.Length).ToUpper() )
						{
							suggestedText = unitsItems[i].suffix.Substring(enteredUnits.Length);
							break;
						}
					}
				}
			}
			return suggestedText;
		}

		public UnitsItem[] UnitsItems
		{
			get { return unitsItems; }
			set { unitsItems = value; }

		}

		public String EnteredUnits
		{
			set { enteredUnits = value; }
		}


	}
}
