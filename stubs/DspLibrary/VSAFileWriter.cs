// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the writer of IQ recordings for
// vector signal analysis software, as a MATLAB level 4 file holding the complex column Y, XStart,
// XDelta (the sample interval) and InputCenter (the centre frequency).
using System;
using System.IO;

public unsafe partial class DspLibrary
{
    public struct VSAFileWriter
    {
        private int m_handle;

        public static VSAFileWriter* Create(string fileName)
        {
            VSAFileWriter* p = (VSAFileWriter*)malloc((uint)sizeof(VSAFileWriter));
            p->m_handle = Handles.Add(fileName);
            return p;
        }

        public static void Destroy(VSAFileWriter* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        public static void Write(VSAFileWriter* p, double centerFreq, double sampleFreq, VecCplx32* iq)
        {
            string fileName = Handles.Get<string>(p->m_handle);
            using (BinaryWriter w = new BinaryWriter(File.Create(fileName)))
            {
                int n = iq->m_count;
                WriteHeader(w, "Y", n, 1, true);
                for (int i = 0; i < n; i++)
                {
                    w.Write((double)iq->m_data[2 * i]);
                }
                for (int i = 0; i < n; i++)
                {
                    w.Write((double)iq->m_data[2 * i + 1]);
                }
                WriteScalar(w, "XStart", 0.0);
                WriteScalar(w, "XDelta", 1.0 / sampleFreq);
                WriteScalar(w, "InputCenter", centerFreq);
            }
        }

        private static void WriteScalar(BinaryWriter w, string name, double value)
        {
            WriteHeader(w, name, 1, 1, false);
            w.Write(value);
        }

        private static void WriteHeader(BinaryWriter w, string name, int rows, int cols, bool complex)
        {
            w.Write(0);                 // little endian, double, full matrix
            w.Write(rows);
            w.Write(cols);
            w.Write(complex ? 1 : 0);
            w.Write(name.Length + 1);
            foreach (char c in name)
            {
                w.Write((byte)c);
            }
            w.Write((byte)0);
        }
    }
}
