using System;
using System.Security.Permissions;
using Zalrotor.RF.Lancer;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Zalrotor.RF.RSA.Shared {
	/// <summary>
	/// A struct that holds a base datetime and a high resolution offset in seconds
	/// </summary>
	[Serializable]
    public struct TimeStamp {
        /// <summary>
        /// DateTime ticks are 100 ns, so one second is 10,000,000 ticks and one tick is exactly
        /// 0.0000001 s in decimal.
        /// </summary>
        private static readonly decimal secondsPerTick = 1.0M / 10000000.0M;
		private static readonly decimal ticksPerSecond = 10000000.0M;
		
		private DateTime m_baseTime;
		private decimal m_highResOffset;
        private bool m_valid;

        /// <summary>
        /// Handed out by value, so a caller changing its copy leaves this instance as it was.
        /// </summary>
        private static TimeStamp s_invalidTimestamp = new TimeStamp(false);

		#region Constructors
		/// <summary>
		/// Constructor for TimeStamp
		/// </summary>
		/// <param name="baseTime">current default DateTime basetime</param>
		/// <param name="offset">high resolution offset in seconds</param>
        public TimeStamp(DateTime baseTime, decimal offset) {
			m_baseTime = baseTime;
			m_highResOffset= offset;
            m_valid = true;
	    }

        /// <summary>
        /// Constructor for TimeStamp that adds an additional offset
        /// Used primarily for data iterators when you want to
        /// add an offset to the timestamp after pulling the 
        /// next packet.
        /// </summary>
        /// <param name="timestamp">timestamp to add the high precision offset to</param>
        /// <param name="offset">additional offset in seconds added to the timestamp</param>
        public TimeStamp(TimeStamp timestamp, decimal offset) {
            // An invalid source gives an invalid result at tick zero, and the added offset is
            // dropped.
            if (timestamp.Valid) {
                m_baseTime = timestamp.m_baseTime;
                m_highResOffset = timestamp.m_highResOffset + offset;
                m_valid = true;
            } else {
                m_baseTime = new DateTime(0);
                m_highResOffset = 0;
                m_valid = false;
            }
        }

        /// <summary>
        /// The argument is ignored; this gives a valid timestamp at tick zero with no offset.
        /// </summary>
        public TimeStamp(int unused) {
            m_baseTime = new DateTime(0);
            m_highResOffset = (decimal)0.0;
            m_valid = true;
        }

        /// <summary>
        /// default(TimeStamp) matches TimeStamp(false), since m_valid starts as false.
        /// </summary>
        public TimeStamp(bool valid) {
            m_baseTime = new DateTime(0);
            m_highResOffset = (decimal)0.0;
            m_valid = valid;
        }
		#endregion

		/// <summary>
		/// A TimeStamp based on the current date and time.
		/// </summary>
		public static TimeStamp Now{
			get {
				return new TimeStamp(HighResClock.Now, 0);
			}
		}

        public static TimeStamp Invalid {
            get {
                return s_invalidTimestamp;
            }
        }

		/// <summary>
		/// The date and time of the timestamp.
		/// </summary>
        public DateTime Time {
			get {
                // The offset becomes whole ticks: 0.00000025 s is 2.5 ticks, so the sub-tick part
                // that Seconds keeps is lost here.
                return new DateTime(m_baseTime.Ticks + RSAMath.RoundLong(m_highResOffset * TimeStamp.ticksPerSecond));
            }
        }

		/// <summary>
		/// The timestamp of the object expressed in seconds
		/// </summary>
		public decimal Seconds {
			get {
                decimal value = (decimal) m_baseTime.Ticks;
                // Validity plays no part. Example: a base of 10,000,000 ticks plus an offset of
                // 0.5 gives 1.5 s.
                return value * TimeStamp.secondsPerTick + m_highResOffset;
			}
			set {
                // Splits the value into whole ticks and a sub-tick remainder: 1.00000015 s is
                // 10,000,001.5 ticks, so the base is 10,000,001 ticks and the offset is 0.00000005
                // s. Values at or below minus one tick make the DateTime constructor throw.
                decimal seconds = value / TimeStamp.secondsPerTick;
                long baseSeconds = (long)seconds;
                m_baseTime = new DateTime(baseSeconds);

                m_highResOffset = (seconds - (decimal)baseSeconds) * TimeStamp.secondsPerTick;
                m_valid = true;
            }
		}

        public bool Valid {
            get {
                return m_valid;
            }
            set {
                m_valid = value;
            }
        }

        public override string ToString() {
            return Time.ToString();
        }

		/// <summary>
		/// A convenient way to reinitialize a timestamp. 
		/// This public method takes the exact same arguments
		/// as the constructors.
		/// </summary>
		/// <param name="baseTime">current default DateTime basetime</param>
		/// <param name="offset">high resolution offset in seconds</param>
        public void SetTime(DateTime baseTime, decimal offset) {
			m_baseTime = baseTime;
			m_highResOffset= offset;
            m_valid = true;
        }

        /// <summary>
        /// Reinitializes the timestamp from another timestamp plus an additional offset.
        /// Used primarily for data iterators when you want to
        /// add an offset to the timestamp after pulling the 
        /// next packet.
        /// </summary>
        /// <param name="baseTime">timestamp to add the high precision offset to</param>
        /// <param name="offset">additional offset in seconds added to the timestamp</param>
        public void SetTime(TimeStamp baseTime, decimal offset) {
            if (baseTime.Valid) {
                m_baseTime = baseTime.m_baseTime;
                m_highResOffset = baseTime.m_highResOffset + offset;
                m_valid = true;
            } else {
                m_baseTime = new DateTime(0);
                m_highResOffset = 0;
                m_valid = false;
            }
        }

        public static decimal Difference(TimeStamp ts1, TimeStamp ts2) {
            // Compares combined seconds, so different base/offset splits of the same instant count
            // as equal; the Valid flag plays no part.
            return ts1.Seconds - ts2.Seconds;
        }

        public static TimeStamp Add(TimeStamp ts, decimal offset) {
            // The result is always valid, even when ts is not.
            return new TimeStamp(ts.m_baseTime, ts.m_highResOffset + offset);
        }

		#region Comparison Operators
		public static bool operator==(TimeStamp ts1, TimeStamp ts2) {
			return (Difference(ts1, ts2) == 0);
		}

		public static bool operator!=(TimeStamp ts1, TimeStamp ts2) {
			return !(ts1 == ts2);
		}
		
		public static bool operator<=(TimeStamp ts1, TimeStamp ts2) {
			return (Difference(ts1, ts2) <= 0);
		}

		public static bool operator>=(TimeStamp ts1, TimeStamp ts2) {
			return (Difference(ts1, ts2) >= 0);
		}
		
		public static bool operator<(TimeStamp ts1, TimeStamp ts2) {
			return (Difference(ts1, ts2) < 0);
		}
		
		public static bool operator>(TimeStamp ts1, TimeStamp ts2) {
			return (Difference(ts1, ts2) > 0);
		}
		#endregion
		
		#region Object Methods
		public override bool Equals(Object obj) {
			try {
				// Unboxing anything other than a boxed TimeStamp, null included, throws and falls
				// back to the value-type comparison.
				TimeStamp other = (TimeStamp) obj;
				return (this == other);
			} catch {
				return base.Equals(obj);
			}
		}
		
		public override int GetHashCode() {
			return Seconds.GetHashCode();
		}
		#endregion
	}
}
