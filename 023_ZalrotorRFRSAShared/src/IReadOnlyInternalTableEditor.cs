namespace Zalrotor.RF.RSA.Shared
{
    // This interface is used to provide const access to the Mask interface
    // since const/non-const overloads cannot get passed thru.
    public interface IReadOnlyInternalTableEditor
    { 
        /// <summary>
        /// The indexer allows the editor to be easily accessed by table
        /// and point number.
        /// </summary>
        /// <param name="index1">The segment index</param>
        /// <returns>a <c>IReadOnlyInternalEditorTablePoint</c> referenced by point number</returns>
        IReadOnlyInternalTableEditorPoint this[int index1] { get; }
        /// <summary>
        /// Segment currently selected in the editor, read-only.
        /// </summary>
        int SelectedSegmentReadOnly { get; }
        /// <summary>
        /// Point index currently selected within the selected segment, read-only.
        /// </summary>
        int SelectedIndexReadOnly { get; }
    }
}
