/*
 * Specialises the data sets header for one product by requiring its ProductSpecific block to hold
 * exactly a fixed list of eighteen element names. The CheckValidSetup override runs the base
 * checks first and then the name checks, so Write throws InvalidOperationException on a missing,
 * null-valued or extra element. The check runs only when writing; reading does not apply it. The
 * class also names two of the required elements as CSV header columns.
 */
using System;
using System.Xml.Schema;
using Zalrotor.Data ;

namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for RSA6100DataSetsHeader.
	/// </summary>
	public class RSA6100DataSetsHeader : DataSetsHeader
	{
		public RSA6100DataSetsHeader()
		{
		}

		protected override void CheckValidSetup()
		{
			base.CheckValidSetup();
			
			CheckRequiredElements();
		}

		public override string[] CSVProductSpecificHeaderElements
		{
			get
			{
				return s_csvHeader;
			}
		}

		//*****************************************************
		// Private Methods
		private void CheckRequiredElements()
		{
			Units unused;
			string valHolder;
			// Each required name must be present with a non-null value.
			foreach (string elementName in s_requiredElements)
			{
				GetProductSpecificElement ( elementName, out valHolder, out unused);
				if (valHolder == null)
					throw new InvalidOperationException("Missing required product specific element: " + elementName);
			}
			
			bool found;
			// Keys are unique, so passing both loops means the stored names equal the required
			// list exactly.
			foreach(StringTuple tuple in ProductSpecificElements)
			{
				found = false;
				foreach(string name in s_requiredElements)
				{
					if (name == tuple.Key)
					{
						found = true;
					}
				}
				if (!found)
					throw new InvalidOperationException("Extra product specific element found: " + tuple.Key);
			}
		}

        //*****************************************************
        // Private Members

		static string[] s_requiredElements = {
												"Source",
												"SerialNumber",
												"FirmwareVersion",
												"OptionKey",
												"Frequency", 
												"AcquisitionBandwidth",
												"MaxBoardSpan",
												"MaxBoardSamplingFrequency",
												"MaxSpan",
												"HighResolutionMode",
												"PreAcquisitionLength",	
												"PostAcquisitionLength",
												"RFAttenuation",
												"DitherOn",
												"Preamp",
												"ReferenceLevel",
												"TriggerOutputOffset", 
												"Status"};


		/// <summary>
		/// Takes entries 4 and 5, "Frequency" and "AcquisitionBandwidth"; reordering the required
		/// list changes these columns.
		/// </summary>
		static string[] s_csvHeader = { s_requiredElements[4], s_requiredElements[5] };
	}
}
