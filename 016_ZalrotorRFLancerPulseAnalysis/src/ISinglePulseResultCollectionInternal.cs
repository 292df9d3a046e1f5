using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    // ISinglePulseResultCollectionInternal what pulse analysis needs to get inside
    // -------------------------------------------------------------------------
    public interface ISinglePulseResultCollectionInternal : ISinglePulseResultCollection
    {
        // methods
        // ----------------
        
        // Set details from analysis into results collection
        //
        //      NOTE: fragmentIndex starts at 0 for each time the results collection is cleared out
        //
        void SetDetails(int pulseIndex, PulseDetails details, int fragmentIndex,
            double samplingInterval, long fragmentOffset, bool analysisComplete);
        
        // Set pulse scalars from analysis
        void SetScalars(int pulseIndex, PulseScalars scalars, AcquisitionTimeSpan timeSpan, bool analysisComplete);

        // Send in reference samples index
        void SetReference(long referenceSamples);

        // Return intensity vector and it's index vector from specific fragment index. If the
        // fragment index is out of range, or analysis is not complete for that fragment,
        // function returns false.
        bool GetIntensityVector(int fragmentIndex, out FloatArray intensityVector,
            out UIntArray intensityVectorIndex);

        // Set intensity vector complete indication, when all buffers are finished with data
        // Should be called once per fragment, for each fragment populated.
        // Even if the fragment fails pulse analysis and no intensity data is found, this
        // method is supposed to be called by pulse analysis so the pulse collection knows
        // it has valid memory buffers. PulseIntensity should be set to NULL in this case, when
        // call SetDetails.
        void IntensityVectorComplete(int fragmentIndex, long fragmentStart,
            long fragmentEnd, long vectorStart, long vectorEnd);

        // Return instance of vector from specific pulse index, which vector is designated by
        // which parameter. Method returns true if the data is available. Method returns false
        // if there is no valid data. Method will throw PulseResultException if pulseIndex is out
        // of range.
        bool GetVector(PulseVectors which, int pulseIndex, out FloatArray vector);

        // Get index of fragment if data acquired, -1 if pulse is outside of analyzed
        // region, or analysis didn't get to this pulse.
        bool GetFragmentInfo(int pulseIndex, out long fragmentOffset, out int fragmentNumber);

        // Clear the collection to zero elements, but DONT deallocate memory.
        void Clear();

        // Add & initialize a single pulse. Will throw PulseResultException if the array is 
        // full. Pulse collection class will increment internal counter of how many pulses are
        // there.
        void AddElement();

        // Return memory required to store N pulses, where n is the passed in parameter.
        // This includes a percentage of overhead to account for multiple proper number of
        // intensity memory buffers.
        long GetMemoryUsage(int firstNPulses);

        // Invalidate all pulse scalar results, and the details (PRF, intensity / index vectors, etc.).
        void InvalidateAll();

        // Initialize a new analysis
        void InitializeNewAnalysis();

        // Set total number of valid pulses
        void SetNumberValidPulses(int totalNumberPulses);
    }

}  // namespace zalrotor.rf.lancer.pulseanalysis
