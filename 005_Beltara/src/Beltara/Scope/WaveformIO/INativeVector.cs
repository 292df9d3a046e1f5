using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Waveform interface for non-normalized values.  See class docs
    /// for description of a waveform.  To process vector values of
    /// differing types, use INativeVector&lt;&gt;, for example:
    /// 
    ///    INativeVector&lt;float&gt; native = (INativeVector&lt;float&gt;)vector;
    /// </summary>
    public interface INativeVector<T>
    {
        /// <summary>
        /// The native vertical keeps the raw type T; INormalizedVector gives doubles instead.
        /// </summary>
        INativeHorizontal NativeHorizontal { get; }
        INativeVertical<T> NativeVertical { get; }
        long Count { get; }
        /// <summary>
        /// The indexer is named RawData for languages that see indexers as properties.
        /// </summary>
        [IndexerName("RawData")]
        T this[long index]
        {
            get;
            set;
        }
    }
}
