/*
 * Writes record sets into a DataCache until its file wraps round. It checks that each set reads
 * back intact, and that the oldest set is dropped once new data overwrites it, which is reported
 * through the callback given to Initialize. A write follows PrepareWrite, then repeated WriteData
 * calls on the buffer the cache hands back, then CloseWrite. A read loops over ReadData until the
 * whole size is covered.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zalrotor.RF.Lancer.Sources;

namespace Stinger.Tests.Lancer
{
    public class DataCacheTests
    {
        // One record per record set, filled with a pattern that names its record set.
        static int Sample(int recordSetId, long index)
        {
            // The set id goes into the top byte and the index into the low 24 bits; for example,
            // set 2 at index 5 gives 0x02000005.
            return (recordSetId << 24) + (int)index;
        }

        static void WriteRecordSet(DataCache cache, int recordSetId, long size)
        {
            int[] buffer = null;
            // PrepareWrite fills in the null buffer, and that buffer's length becomes the chunk
            // size of the loop below.
            cache.PrepareWrite(ref buffer, recordSetId, 0, size);
            for (long offset = 0; offset < size; offset += buffer.Length)
            {
                long count = Math.Min(buffer.Length, size - offset);
                for (int i = 0; i < count; i++)
                    buffer[i] = Sample(recordSetId, offset + i);
                cache.WriteData(recordSetId, 0, offset, count);
            }
            cache.CloseWrite(recordSetId, 0);
        }

        static void AssertRecordSet(DataCache cache, int recordSetId, long size)
        {
            int[] buffer = null;
            for (long offset = 0; offset < size; )
            {
                // ReadData may return fewer samples than asked, so the offset moves on by the
                // count read. A zero read fails the assertion below instead of looping forever.
                uint read = cache.ReadData(ref buffer, recordSetId, 0, offset, size - offset);
                Assert.True(read > 0);
                // Only every 997th sample, plus the last of each chunk, is compared, to keep the
                // check quick.
                for (int i = 0; i < read; i += 997)
                    Assert.Equal(Sample(recordSetId, offset + i), buffer[i]);
                Assert.Equal(Sample(recordSetId, offset + read - 1), buffer[read - 1]);
                offset += read;
            }
        }

        [Fact]
        public void RecordSetsAreReadBackAndTheOldestMakesRoomWhenTheCacheWrapsRound()
        {
            List<int> removed = new List<int>();
            using (DataCache cache = new DataCache())
            {
                // A null id list adds nothing to removed.
                cache.Initialize(ids => { if (ids != null) removed.AddRange(ids); });
                // Three record sets fill the file; the fourth runs past its end and wraps to the start.
                long size = cache.FileSize / 3;
                for (int id = 1; id <= 3; id++)
                    WriteRecordSet(cache, id, size);
                Assert.Empty(removed);
                AssertRecordSet(cache, 1, size);

                WriteRecordSet(cache, 4, size);

                // A small fifth set makes the fourth an older one, read from the file.
                WriteRecordSet(cache, 5, 1);

                // Only set 1, the oldest, was overwritten: set 2 still reads back below, and
                // reading set 1 now throws.
                Assert.Equal(new[] { 1 }, removed);
                AssertRecordSet(cache, 4, size);
                AssertRecordSet(cache, 2, size);
                int[] buffer = null;
                Assert.Throws<DataCacheIDException>(() => cache.ReadData(ref buffer, 1, 0, 0, size));
            }
        }
    }
}
