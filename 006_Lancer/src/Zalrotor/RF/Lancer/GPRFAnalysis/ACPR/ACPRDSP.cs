namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR {
	using System;
	using System.IO;

	unsafe public class ACPRDSP : IDisposable
	{
		sbyte* filename;
		DspLibrary.ACLR *pAcprDsp = null;

		/// <summary>
		/// The pointer is set to null after Destroy, so a second Dispose call skips Destroy and
		/// never releases the native object twice.
		/// </summary>
		void ShutDown() 
		{
            if (pAcprDsp != null)
            {
                DspLibrary.ACLR.Destroy(pAcprDsp);
                pAcprDsp = null;
            }
		}
		public void SetAverageCount(int n)
		{
			DspLibrary.ACLR.SetAverageCount(pAcprDsp, n);
		}

		public void ResetAveraging()
		{
            // The null check lets averaging be reset before the native object exists, or after
            // shutdown, without calling into the library.
            if (pAcprDsp != null)
            {
                DspLibrary.ACLR.ResetAveraging(pAcprDsp);
            }
		}
		
		public float GetRBWGuardFactor()
		{
			float retVal = DspLibrary.ACLR.GetRBWGuardFactor(pAcprDsp);
			return retVal;
		}
		void ClearLog()
		{
			FileInfo fi = null;
			fi = new FileInfo(new string(filename));
			fi.Delete();
		}
		void LogCommand(sbyte* command)
		{
			StreamWriter sw = null;
			sw = new StreamWriter(new string(filename),true);
			sw.WriteLine(new string(command));
			sw.Close();
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ShutDown();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
