using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

/// <summary>
/// New DSPL wrapper for CCDF functionality.
/// </summary>

#region Definition of the result retrieved from the DSPLWrapper
/// <summary>
/// The structure to hold CCDF results.
/// </summary>
public class CCDFResultsBlk
{
    /// <summary>
    /// Type.GetType with this bare name finds the class only while CCDFResultsBlk stays in the
    /// global namespace of this assembly. If the class moves into a namespace, the lookup returns
    /// null and every reflection method below fails.
    /// </summary>
    private static string m_StrCCDFResultsBlk = "CCDFResultsBlk";
    /// <summary>
    /// Type.ToString() returns the full type name, so these attribute names match only while the
    /// attribute classes also sit in the global namespace.
    /// </summary>
    private static string m_StrCCDFPwrReadoutAttributeName = "CCDFPwrReadoutAttribute";
    private static string m_StrCCDFdBSpecifyTracePointAttributeName = "CCDFdBSpecifyTracePointAttribute";
    private static string m_StrCCDFSixFactoryPointAttributeName = "CCDFSixFactoryPointAttribute";
    /// <summary>
    /// Fixed size of the array GetResultNames returns. The search stops once this many
    /// CCDFPwrReadoutAttribute fields are found.
    /// </summary>
    private static int numOfMemberCCDFPwrReadoutAttribute = 3;

    /// <summary>
    /// Average power
    /// </summary>
    [CCDFPwrReadout("Average power", MetricPrefix.None, RoundMode.Decimal, 2, UnitsType.dBm)]
    public System.Single avePwr;
    /// <summary>
    /// Probability in Percentage
    /// </summary>
    [CCDFPwrReadout("Average power probability", MetricPrefix.None, RoundMode.Decimal, 2, UnitsType.Percent)]
    public System.Single avePwrProb;
    /// <summary>
    /// P2AR
    /// </summary>
    [CCDFPwrReadout("Peak-to-average ratio", MetricPrefix.None, RoundMode.Decimal, 2, UnitsType.dB)]
    public System.Single peak2AveRatio;

    /// <summary>
    /// X data in traceData
    /// </summary>
    [CCDFdBSpecifyTracePoint("CCDF dB", MetricPrefix.None, RoundMode.Decimal, 2, UnitsType.dB)]
    public Zalrotor.RF.RSA.Shared.FloatArray xData;
    /// <summary>
    /// Y data in traceData
    /// </summary>
    [CCDFdBSpecifyTracePoint("CCDF percent", MetricPrefix.None, RoundMode.Decimal, 4, UnitsType.Percent)]
    public Zalrotor.RF.RSA.Shared.FloatArray yData;
    /// <summary>
    /// The tabular results being displayed on the RSA.
    /// </summary>
    [CCDFSixFactoryPoint("6 Factory-slected point", MetricPrefix.None, RoundMode.Decimal, 2, UnitsType.dB)]
    public Zalrotor.RF.RSA.Shared.FloatArray tabularResults;

    /// <summary>
    /// Scalars start at Module1.NotANumber until real results are copied in. The three arrays are
    /// created here so the reflection lookups always read a non-null FloatArray.
    /// </summary>
    public CCDFResultsBlk()
    {
        avePwr = Module1.NotANumber;
        avePwrProb = Module1.NotANumber;
        peak2AveRatio = Module1.NotANumber;

        xData = new FloatArray();
        yData = new FloatArray();
        tabularResults = new FloatArray();
    }

    /// <summary>
    /// Retrieve the name of all the properties defined in CCDFResultsBlk.
    /// </summary>
    /// <returns>Returns the names of the properties.</returns>
    static public string[] GetResultNames()
    {
        // Initialize variable before usage
        string[] resultNames = null;
        System.Reflection.FieldInfo[] memberInfoList = null;
        System.Reflection.FieldInfo memberInfo = null;
        Type ccdfResultsInstance = null;
        object[] memberGetCustomAttributes = null;
        CCDFPwrReadoutAttribute ccdfPwrReadoutAttribute = null;
        string memberDescription = null;
        int resultIndex = 0;

        // Local variables initialization
        resultNames = new string[numOfMemberCCDFPwrReadoutAttribute];

        // Retrieve the instance of the CCDFResultsBlk
        ccdfResultsInstance = System.Type.GetType(m_StrCCDFResultsBlk);

        // Retrieve all public/non-public field members from the instance.
        memberInfoList = ccdfResultsInstance.GetFields();

        // Search the attribute (CCDFPwrReadoutAttribute) from the member.
        for (int memberInfoIndex = 0; memberInfoIndex < memberInfoList.Length; ++memberInfoIndex)
        {
            // GetFields() with no binding flags returns only public fields, so an attribute on a
            // private field is never seen. Fields are visited in the order reflection reports
            // them.
            memberInfo = memberInfoList[memberInfoIndex];
            memberGetCustomAttributes = memberInfo.GetCustomAttributes(false);

            // Get attribute from member
            for (int customAttributeIndex = 0; customAttributeIndex < memberGetCustomAttributes.Length; ++customAttributeIndex)
            {
                // Retrieve the name of the the custom attribute
                if (String.Compare(memberGetCustomAttributes[customAttributeIndex].GetType().ToString(),
                    m_StrCCDFPwrReadoutAttributeName) == 0)
                {
                    ccdfPwrReadoutAttribute = memberGetCustomAttributes[customAttributeIndex] as CCDFPwrReadoutAttribute;
                    memberDescription = ccdfPwrReadoutAttribute.Description();
                    resultNames[resultIndex] = memberDescription;
                    ++resultIndex;

                    // Stop at the array size so extra attributed fields cannot index past the end.
                    if (resultIndex == numOfMemberCCDFPwrReadoutAttribute)
                    {
                        return resultNames;
                    }
                }
            }
        }

        // If fewer than three attributed fields exist, the remaining entries stay null.
        return resultNames;
    }

    ///<summary>
    ///Translate power (dB) to CCDF Percent.
    ///</summary>
    ///<param name="dBValue">Power value in dB</param>
    /// <returns>
    ///In CCDFResultsBlk if Power (dB) = dBValue, then it returns Percent; otherwise 
    /// return 0.0 as a error indicator.
    ///</returns>
    public System.Single TracePointInPercent(float dBValue)
    {
        // Initialize variable before usage
        FloatArray hfloatArrayMemberInPower = null, hfloatArrayMemberInPercent = null;
        System.Reflection.FieldInfo[] memberInfoList = null;
        System.Reflection.FieldInfo memberInfo = null;
        Type ccdfResultsInstance = null;
        object[] memberGetCustomAttributes = null;
        CCDFdBSpecifyTracePointAttribute ccdfdBSpecifyTracePointAttribute = null;
        float resultInPercent = 0.0f;	// Default value
        int memberArraySize;
        int index;
        // Local variables initialization
        hfloatArrayMemberInPower = null;
        hfloatArrayMemberInPercent = null;
        ccdfdBSpecifyTracePointAttribute = null;
        resultInPercent = 0.0f;

        // Retrieve the instance of the CCDFResultsBlk
        ccdfResultsInstance = System.Type.GetType(m_StrCCDFResultsBlk);

        // Retrieve all public/non-public field members from the instance.
        memberInfoList = ccdfResultsInstance.GetFields();

        // Search the attribute (CCDFdBSpecifyTracePointAttribute) from the member.
        for (int memberInfoIndex = 0; memberInfoIndex < memberInfoList.Length; ++memberInfoIndex)
        {
            memberInfo = memberInfoList[memberInfoIndex];
            memberGetCustomAttributes = memberInfo.GetCustomAttributes(false);

            // Get attribute from member
            for (int customAttributeIndex = 0; customAttributeIndex < memberGetCustomAttributes.Length; ++customAttributeIndex)
            {
                // Retrieve the name of the the custom attribute
                if (String.Compare(memberGetCustomAttributes[customAttributeIndex].GetType().ToString(),
                    m_StrCCDFdBSpecifyTracePointAttributeName) == 0)
                {
                    // The power and percent arrays are told apart only by the attribute's
                    // Description text. The comparison is case-sensitive, so "CCDF dB" and "CCDF
                    // percent" must match the attribute exactly.
                    ccdfdBSpecifyTracePointAttribute = memberGetCustomAttributes[customAttributeIndex] as CCDFdBSpecifyTracePointAttribute;

                    // Get relevant FloatArrays
                    if (String.Compare("CCDF dB", ccdfdBSpecifyTracePointAttribute.Description()) == 0)
                    {
                        hfloatArrayMemberInPower = memberInfo.GetValue(this) as FloatArray;
                    }

                    if (String.Compare("CCDF percent", ccdfdBSpecifyTracePointAttribute.Description()) == 0)
                    {
                        // If several fields carry the same description, the last one visited wins.
                        hfloatArrayMemberInPercent = memberInfo.GetValue(this) as FloatArray;
                    }
                }
            }
        }

        // Check the array of power matches the dBValue; if so retrun the corresponding data
        if (hfloatArrayMemberInPower != null && hfloatArrayMemberInPercent != null)
        {
            memberArraySize = hfloatArrayMemberInPower.Count;
            for (index = 0; index < memberArraySize; ++index)
            {
                // Exact float equality, so dBValue must equal a stored point bit for bit. For
                // example, 3.0f matches a stored 3.0f, but 3.01f matches nothing, and NaN never
                // matches.
                if (hfloatArrayMemberInPower[index] == dBValue)
                {
                    break;
                }
            }

            // index equals the size when no point matched. The second test guards against a
            // percent array shorter than the power array. Both cases return 0.0.
            if (index == memberArraySize || index >= hfloatArrayMemberInPercent.Count)
            {
                resultInPercent = 0.0f;	// Specify as a Error indicator.
            }
            else
            {
                resultInPercent = hfloatArrayMemberInPercent[index];
            }
        }

        // Also 0.0 when either array was not found, so 0.0 cannot be told apart from a real 0 %
        // point.
        return resultInPercent;
    }

    /// <summary>For RTT vs Bench</summary>
    /// <param name="dBValue">Power level in dB.</param>
    /// <returns>
    /// In CCDFResultsBlk if Power (dB) = dBValue, return trace power and percent; 
    /// otherwise return 0.0% power as a error indicator.
    /// </returns>
    public string TracePointInPercentString(float dBValue)
    {
        // Initialize variable before usage
        System.Reflection.FieldInfo[] memberInfoList = null;
        System.Reflection.FieldInfo memberInfo = null;
        Type ccdfResultsInstance = null;
        object[] memberGetCustomAttributes = null;
        CCDFdBSpecifyTracePointAttribute ccdfdBSpecifyTracePointAttribute = null;
        CCDFdBSpecifyTracePointAttribute percentAttribute = null;
        float resultInPercent = 0.0f;	// Default value
        FloatArray hfloatArrayMemberInPower = null, hfloatArrayMemberInPercent = null;
        int memberArraySize;
        int index;

        // Local variables initialization
        memberInfo = null;
        memberGetCustomAttributes = null;
        ccdfdBSpecifyTracePointAttribute = null;
        percentAttribute = null;
        resultInPercent = 0.0f;
        hfloatArrayMemberInPower = null;
        hfloatArrayMemberInPercent = null;

        // Retrieve the instance of the CCDFResultsBlk
        ccdfResultsInstance = System.Type.GetType(m_StrCCDFResultsBlk);

        // Retrieve all public/non-public field members from the instance.
        memberInfoList = ccdfResultsInstance.GetFields();

        // Search the attribute (CCDFdBSpecifyTracePointAttribute) from the member.
        for (int memberInfoIndex = 0; memberInfoIndex < memberInfoList.Length; ++memberInfoIndex)
        {
            memberInfo = memberInfoList[memberInfoIndex];
            memberGetCustomAttributes = memberInfo.GetCustomAttributes(false);

            // Get attribute from member
            for (int customAttributeIndex = 0; customAttributeIndex < memberGetCustomAttributes.Length; ++customAttributeIndex)
            {
                // Retrieve the name of the the custom attribute
                if (String.Compare(memberGetCustomAttributes[customAttributeIndex].GetType().ToString(),
                    m_StrCCDFdBSpecifyTracePointAttributeName) == 0)
                {
                    ccdfdBSpecifyTracePointAttribute = memberGetCustomAttributes[customAttributeIndex] as CCDFdBSpecifyTracePointAttribute;

                    // Get relevant FloatArrays
                    if (String.Compare("CCDF dB", ccdfdBSpecifyTracePointAttribute.Description()) == 0)
                    {
                        hfloatArrayMemberInPower = memberInfo.GetValue(this) as FloatArray;
                    }

                    if (String.Compare("CCDF percent", ccdfdBSpecifyTracePointAttribute.Description()) == 0)
                    {
                        // Keep the percent field's attribute so the string is formatted by that
                        // field's own Readout.
                        percentAttribute = ccdfdBSpecifyTracePointAttribute;
                        hfloatArrayMemberInPercent = memberInfo.GetValue(this) as FloatArray;
                    }
                }
            }
        }

        // Check the array of power matches the dBValue; if so retrun the corresponding data
        if (hfloatArrayMemberInPower != null && hfloatArrayMemberInPercent != null)
        {
            memberArraySize = hfloatArrayMemberInPower.Count;
            for (index = 0; index < memberArraySize; ++index)
            {
                if (hfloatArrayMemberInPower[index] == dBValue)
                {
                    break;
                }
            }

            // Unlike TracePointInPercent, a miss leaves 0.0 in place and still formats it.
            if (index != memberArraySize && index < hfloatArrayMemberInPercent.Count)
            {
                resultInPercent = hfloatArrayMemberInPercent[index];
            }
        }

        // Requires some public field whose attribute describes "CCDF percent", because
        // percentAttribute is used here without a null check.
        string rtStr = percentAttribute.Readout(resultInPercent);
        return rtStr;
    }



    /// <summary>
    /// Retrieve the six factory slected points from the CCDFResultsBlk.
    /// 
    /// Since the six factory slected points are stored in an FloatArray which has
    /// 17 elements to hold data, therefore we have to use enum to retrieve the exact
    /// value.
    /// </summary>
    /// <param name="point">
    /// Specify the index that reflects the set bit from CCDFState.SixFactorySelectedPoints.
    /// </param>
    /// <returns>
    /// Returns the power level in dB for the six factory slected points, other it will return 
    /// 0.0 as a error indicator.
    /// </returns>
    public System.Single SixFactoryPointIndB(CCDFSixFactoryPointInPercent point)
    {
        // Initialize variable before usage
        System.Reflection.FieldInfo[] memberInfoList = null;
        System.Reflection.FieldInfo memberInfo = null;
        Type ccdfResultsInstance = null;
        object[] memberGetCustomAttributes = null;
        CCDFSixFactoryPointAttribute ccdfSixFactoryPoint = null;
        float resultInPercent = 0.0f;	// Default value
        FloatArray hfloatArrayMemberInPower = null;

        // Local variables
        memberInfo = null;
        memberGetCustomAttributes = null;
        ccdfSixFactoryPoint = null;
        hfloatArrayMemberInPower = null;
        resultInPercent = 0.0f;

        // Retrieve the instance of the CCDFResultsBlk
        ccdfResultsInstance = System.Type.GetType(m_StrCCDFResultsBlk);

        // Retrieve all public/non-public field members from the instance.
        memberInfoList = ccdfResultsInstance.GetFields();

        // Search the attribute (CCDFSixFactoryPointAttribute) from the member.
        for (int memberInfoIndex = 0; memberInfoIndex < memberInfoList.Length; ++memberInfoIndex)
        {
            memberInfo = memberInfoList[memberInfoIndex];
            memberGetCustomAttributes = memberInfo.GetCustomAttributes(false);

            // Get attribute from member
            for (int customAttributeIndex = 0; customAttributeIndex < memberGetCustomAttributes.Length; ++customAttributeIndex)
            {
                // Retrieve the name of the the custom attribute
                if (String.Compare(memberGetCustomAttributes[customAttributeIndex].GetType().ToString(),
                    m_StrCCDFSixFactoryPointAttributeName) == 0)
                {
                    ccdfSixFactoryPoint = memberGetCustomAttributes[customAttributeIndex] as CCDFSixFactoryPointAttribute;

                    // Get relevant FloatArrays
                    if (String.Compare("6 Factory-slected point", ccdfSixFactoryPoint.Description()) == 0)
                    {
                        hfloatArrayMemberInPower = memberInfo.GetValue(this) as FloatArray;

                        // The enum's numeric value is used directly as the array index, so every
                        // CCDFSixFactoryPointInPercent value must lie below the array's Count.
                        resultInPercent = hfloatArrayMemberInPower[(int)point];

                        // Returns on the first field with the matching description.
                        return resultInPercent;
                    }
                }
            }
        }

        // Stays 0.0 when no field carries the "6 Factory-slected point" description. That spelling
        // must match the attribute text exactly.
        return resultInPercent;
    }

    /// <summary>
    /// Retrieve the six factory slected points from the CCDFResultsBlk.
    /// 
    /// Since the six factory slected points are stored in an FloatArray which has
    /// 17 elements to hold data, therefore we have to use enum to retrieve the exact
    /// value.
    /// </summary>
    /// <param name="point">
    /// Specify the index that reflects the set bit from CCDFState.SixFactorySelectedPoints
    /// </param>
    /// <returns>
    /// Returns the power level in dB as a string for the six factory slected points, 
    /// if not found it will return a null string as error indicator.
    /// </returns>
    public string SixFactoryPointIndBString(CCDFSixFactoryPointInPercent point)
    {
        // Initialize variable before usage
        System.Reflection.FieldInfo[] memberInfoList = null;
        System.Reflection.FieldInfo memberInfo = null;
        Type ccdfResultsInstance = null;
        object[] memberGetCustomAttributes = null;
        CCDFSixFactoryPointAttribute ccdfSixFactoryPoint = null;
        string resultInPercent = null;    // Default value
        float _resultInPercent = 0.0f;  // Used for later CCDFSixFactoryPointAttribute.Readout to parse
        FloatArray hfloatArrayMemberInPower = null;

        // Local variable
        memberInfo = null;
        memberGetCustomAttributes = null;
        ccdfSixFactoryPoint = null;
        hfloatArrayMemberInPower = null;

        // Retrieve the instance of the CCDFResultsBlk
        ccdfResultsInstance = System.Type.GetType(m_StrCCDFResultsBlk);

        // Retrieve all public/non-public field members from the instance.
        memberInfoList = ccdfResultsInstance.GetFields();

        // Search the attribute (CCDFSixFactoryPointAttribute) from the member.
        for (int memberInfoIndex = 0; memberInfoIndex < memberInfoList.Length; ++memberInfoIndex)
        {
            memberInfo = memberInfoList[memberInfoIndex];
            memberGetCustomAttributes = memberInfo.GetCustomAttributes(false);

            // Get attribute from member
            for (int customAttributeIndex = 0; customAttributeIndex < memberGetCustomAttributes.Length; ++customAttributeIndex)
            {
                // Retrieve the name of the the custom attribute
                if (String.Compare(memberGetCustomAttributes[customAttributeIndex].GetType().ToString(),
                    m_StrCCDFSixFactoryPointAttributeName) == 0)
                {
                    ccdfSixFactoryPoint = memberGetCustomAttributes[customAttributeIndex] as CCDFSixFactoryPointAttribute;

                    // Get relevant FloatArrays
                    if (String.Compare("6 Factory-slected point", ccdfSixFactoryPoint.Description()) == 0)
                    {
                        hfloatArrayMemberInPower = memberInfo.GetValue(this) as FloatArray;
                        _resultInPercent = hfloatArrayMemberInPower[(int)point];
                        // The attribute's Readout turns the raw value into the display string.
                        resultInPercent = ccdfSixFactoryPoint.Readout(_resultInPercent);

                        return resultInPercent;
                    }
                }
            }
        }

        // Null when no matching field was found.
        return resultInPercent;
    }

    /// <summary>
    /// A scalar result by its short name: "Avg" (average power), "avePwrProb" (probability of
    /// the average power) or "PkAvg" (peak-to-average ratio).
    /// </summary>
    /// <returns>The value, or -999 for a name that is none of these.</returns>
    public System.Single GetResultValue(string resultName)
    {
        switch (resultName)
        {
            case "Avg":
                return avePwr;
            case "avePwrProb":
                return avePwrProb;
            case "PkAvg":
                return peak2AveRatio;
        }
        return -999.0f;
    }
}
#endregion

#region Definition of the result retrieved from CCDFStaticData
/// <summary>
/// Gaussian reference curve. Its arrays are created here so GetGaussRefResults can copy straight
/// into them.
/// </summary>
public class CCDFGaussRefBlk
{
    public Zalrotor.RF.RSA.Shared.FloatArray xData;
    public Zalrotor.RF.RSA.Shared.FloatArray yData;

    public CCDFGaussRefBlk()
    {
        xData = new FloatArray();	// Create the FloatArray instance
        yData = new FloatArray();
    }
}
#endregion

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   The main class - this wraps the CCDF object. Manages input and output memory, and dll interface produces wrappers for return values.
    /// </summary>
    public partial class CCDFAnalyzerDSP : ICCDFResults, IDisposable
    {
        #region Private Member Variables and Data Members

        private bool m_disposed;                /// Dispose flag       

        /*
         * C++ Objects
         */
        private unsafe DspLibrary.CCDF* m_pDemod;      // Pointer to the Cpp CCDF class
        private CCDFResultsBlk m_pResults;     /// Results container

        private double m_centerFreq;
        private double m_sampleRate;
        private double m_span;
        private double m_measBW;


        /*
         * C++ Internal Data Structures
         */
        private unsafe DspLibrary.CCDFResults* m_CCDFResults; // Pointer to various CCDF Results - structure
        private unsafe DspLibrary.CCDFParameters* m_CCDFParameters; // Pointer to various CCDF Parameters - structure
        private unsafe DspLibrary.VecReal32* m_xDataGaussRef;  // Pointer to X data reference for Gauss curve        
        private unsafe DspLibrary.VecReal32* m_yDataGaussRef;  // Pointer to Y data reference for Gauss curve
        private UInt32 m_ts;/// Current timestamp   
        private unsafe DspLibrary.VecReal32* m_vectorOne;
        private unsafe DspLibrary.VecReal32* m_vectorTwo;
        private unsafe DspLibrary.VecCplx32* m_cplxVector;

        #endregion

        #region Public Interface Methods - These methods wrap the internal DSP routines



        /// <summary>
        /// Retrieve the structure that holds Gaussian distribution
        /// </summary>
        /// <param name="results">
        /// Results of demodulation: see <c>CCDFGaussRefBlk</c>
        /// </param>
        public virtual unsafe void GetGaussRefResults(CCDFGaussRefBlk results)
        {
            int count;

            // The assert stops debug builds; release builds still get the exception.
            if (results == null)
            {
                Debug.Assert(false);
                throw new System.ArgumentNullException();
            }

            // Preset array contents for X and Y
            count = DspLibrary.BNC.GetVecReal32Count(m_xDataGaussRef);
            // The count read from the X vector is also used for Y, so the native Y vector must
            // hold at least that many points.
            Helper.CopyFloat(this.m_xDataGaussRef, results.xData, count);
            // Count is set after the copy so the managed array reports exactly the native length.
            results.xData.Count = count;

            Helper.CopyFloat(this.m_yDataGaussRef, results.yData, count);
            results.yData.Count = count;
        }
        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the DSP</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native memory is released only on the disposing path.
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.CCDFAnalyzerDSP">CCDFAnalyzerDSP</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Cleanup has run, so the finalizer is not needed.
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
