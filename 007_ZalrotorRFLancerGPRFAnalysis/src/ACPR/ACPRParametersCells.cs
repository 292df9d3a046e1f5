/*
 * Keeps ACPR channel settings as cells in the instrument state database. Each channel is a
 * composite of bandwidth, frequency offset, inactive and main cells. A collection cell holds the
 * channels both as children and in a separate list ordered by offset. Channels enter through
 * AddChannel, or through Restore, which rebuilds them from an archive; AssignChannelNames sorts
 * that list and renames the channels by position using the prefix. Most edits run inside implicit
 * transactions, and the collection reports child add, remove and change through its events.
 */
using System;
using System.Collections;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR {
    /// <summary>
    /// ACPR channel cells implementation class
    /// </summary>
    public class ACPRChannelParameterCells : CompositeCell,
                                             IACPRChannelParameters,
                                             IComparable {

        /// <summary>
        /// These cells are created in CreateChildren; all of them except main join the XFR save
        /// subset.
        /// </summary>
        private NumericCell offset;
        private NumericCell bandwidth;
        private BooleanCell inactive;
        private BooleanCell main;
        /// <summary>
        /// Chosen at construction; CreateChildren reads it, so it must be stored before the
        /// children are built.
        /// </summary>
        private bool userChannel;


        #region Constructors
        public ACPRChannelParameterCells(
                    InstrumentStateDatabase db, string name, bool userChannel)
                        : base(db, name) {
            this.userChannel = userChannel;
            // Children and their dependencies are built inside one implicit transaction.
            using (ISDB.BeginImplicitTransaction()) {
                CreateChildren();
                CreateDependencies();
            }
        }
        #endregion

        #region Data

        /// <summary>
        /// Reading gives LongName. Writing renames the channel and its bandwidth, offset and
        /// inactive cells: "Ch2" gives "Ch2: Bandwidth", "Ch2: Freq Offset" and "Ch2: Inactive",
        /// while main keeps its name.
        /// </summary>
        public string Name {
            get { return LongName; }
            set {
                SetDisplayAttributes(value);
                ((Cell)bandwidth).SetDisplayAttributes(value + ": Bandwidth");
                ((Cell)offset).SetDisplayAttributes(value + ": Freq Offset");
                ((Cell)inactive).SetDisplayAttributes(value + ": Inactive");
            }
        }

        public INumericParameter FrequencyOffset {
            get { return offset; }
        }

        public INumericParameter Bandwidth {
            get { return bandwidth; }
        }

        public IBooleanParameter Inactive {
            get { return inactive; }
        }

        /// <summary>
        /// Returns the main cell's current value, unlike MainChannel, which exposes the cell
        /// itself.
        /// </summary>
        public bool IsMain {
            get { return main.Value; }
        }

        #endregion

        #region Sort

        /// <summary>
        /// Orders channels by frequency offset alone, so sorting puts -5 MHz before 0 before 5 MHz.
        /// Equal offsets compare as 0, and their relative order after an ArrayList sort is not
        /// fixed.
        /// </summary>
        public int CompareTo(object obj) {
            ACPRChannelParameterCells other = obj as
                                              ACPRChannelParameterCells;
            if (this.FrequencyOffset.ValueDecimal >
                other.FrequencyOffset.ValueDecimal)
                return 1;
            if (this.FrequencyOffset.ValueDecimal <
                other.FrequencyOffset.ValueDecimal)
                return -1;
            return 0;
        }

        #endregion

        #region Cell Setup

        override public void CreateChildren() {
            base.CreateChildren();

            SaveSubsetMembership |= SaveSubset.XFR;

            bandwidth = new NumericCell(ISDB, "bandwidth");
            // Bandwidth must be at least 1 Hz and has no practical upper bound; it is shown in MHz
            // to three significant digits.
            bandwidth.InitRange(1, decimal.MaxValue);
            bandwidth.SetDisplayAttributes(new DisplayAttributes("bw",
                                UnitsType.Hz, MetricPrefix.M,
                                RoundMode.Significant, 3));
            bandwidth.SaveSubsetMembership |= SaveSubset.XFR;

            // Proportional stepping, with proportion 0.1 for arrow keys and 0.01 for dragging.
            bandwidth.SetIncrementPolicy(IncrementPolicySet.ArrowKey,
                                         IncrPolicy.Proportional);
            bandwidth.SetIncrementProportion(IncrementPolicySet.ArrowKey,
                                             0.1);
            bandwidth.SetIncrementPolicy(IncrementPolicySet.DragKey,
                                         IncrPolicy.Proportional);
            bandwidth.SetIncrementProportion(IncrementPolicySet.DragKey,
                                             0.01);
            AddChild(bandwidth);

            offset = new NumericCell(ISDB, "offset");
            // Only user channels get the 1 Hz to 1 GHz offset range; other channels keep whatever
            // range a new NumericCell starts with.
            if (userChannel) {
                offset.InitRange(1, 1000000000);
            }
            offset.SetDisplayAttributes(new DisplayAttributes("offset",
                                UnitsType.Hz, MetricPrefix.M,
                                RoundMode.Significant, 3));
            offset.SaveSubsetMembership |= SaveSubset.XFR;
            // Ties offset's proportional increments to the bandwidth cell, using the same 0.1
            // arrow and 0.01 drag proportions.
            offset.ProportionIncrementCell = bandwidth;
            offset.SetIncrementPolicy(IncrementPolicySet.ArrowKey,
                                      IncrPolicy.Proportional);
            offset.SetIncrementProportion(IncrementPolicySet.ArrowKey,
                                          0.1);
            offset.SetIncrementPolicy(IncrementPolicySet.DragKey,
                                      IncrPolicy.Proportional);
            offset.SetIncrementProportion(IncrementPolicySet.DragKey,
                                          0.01);
            AddChild(offset);

            inactive = new BooleanCell(ISDB, "inactive", true, true);
            inactive.SaveSubsetMembership |= SaveSubset.XFR;
            AddChild(inactive);

            // Main stays outside the XFR subset, unlike the other three cells.
            main = new BooleanCell(ISDB, "main", false, false);
            AddChild(main);
        }

        public IBooleanParameter MainChannel {
            get { return main; }
        }

        #endregion
    }

    /// <summary>
    /// ACPR channel array implementation class
    /// </summary>
    public class ACPRChannelParametersCollectionCell : CompositeCell,
                                                IACPRChannelParametersCollection {

        /// <summary>
        /// Owner may be null. A null autoNamePrefix turns off renaming in AssignChannelNames.
        /// </summary>
        public ACPRChannelParametersCollectionCell(
                InstrumentStateDatabase db, string name, string autoNamePrefix,
                AdvancedACPRParameterCells owner)
                    : base(db, name, false, NotifyPriority.ACPRCollection, CollectionNotifyPolicy.AllNotify, true) {
            this.autoNamePrefix = autoNamePrefix;
            this.owner = owner;
        }

        #region Data

        /// <summary>
        /// Exposes the same ordered snapshot as ChannelsCells, viewed through the interface by
        /// array covariance.
        /// </summary>
        public IACPRChannelParameters[] ChannelParameters {
            get { return (IACPRChannelParameters[])ChannelsCells; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Each event maps onto the base notification for one change reason. Restore raises
        /// ChildAdd once per restore, and AssignChannelNames raises ChildChange.
        /// </summary>
        public event EventHandler ChildAdded {
            add { addEvent(value, ChangeReason.ChildAdd); }
            remove { removeEvent(value, ChangeReason.ChildAdd); }
        }

        public event EventHandler ChildRemoved {
            add { addEvent(value, ChangeReason.ChildRemove); }
            remove { removeEvent(value, ChangeReason.ChildRemove); }
        }

        public event EventHandler ChildChanged {
            add { addEvent(value, ChangeReason.ChildChange); }
            remove { removeEvent(value, ChangeReason.ChildChange); }
        }

        #endregion

        #region Restore, and do it correctly!
        public override void Restore(CellArchive archive,
                                     SaveSubset restoreWhat) {
            // The prior flag is saved and put back in finally, so an outer suspension stays in
            // force and a restore that throws still leaves the flag as it was.
            bool prevSuspend = ISDB.SuspendConstraintResolution;
            try {
                ISDB.SuspendConstraintResolution = true;
                // We are using the dynamic type list to manage
                // the archiving, so we want to clear any prior channels
                // This assumes that each ACPR Channel Cell is archived
                // as a child cell of the collection.
                RemoveAllChannels();
                if (archive.SkipToCollectionCellCollection()) {
                    string childName;
                    string archiveCellTypeName;
                    while (archive.ReadStartCell(out archiveCellTypeName,
                                                 out childName)) {
                        // Found stays null when the child already exists, and that null is what
                        // ConfigureNewChannel then receives.
                        ACPRChannelParameterCells found = null;
                        Cell child = FindChild(childName);
                        // A missing child becomes a user channel, so its offset range is 1 Hz to 1
                        // GHz. It is added with notification suppressed until the single ChildAdd
                        // after the loop.
                        if (child == null) {
                            // Create a new channel so we are able to restore it
                            found = new ACPRChannelParameterCells(ISDB, childName, true);
                            AddChannel(found, true);
                            child = found;
                        }
                        // Ends the restore through ThrowRestoreError when the archived type name
                        // differs from the cell's type name.
                        if (child.CellTypeName != archiveCellTypeName) {
                            archive.ThrowRestoreError(
                            "Cell being restored does not match found in archive\n" +
                            "Archive: " + archiveCellTypeName + " Cell: " + child.CellTypeName);
                        }
                        // Contents are restored only when the element has content. Afterwards the
                        // reader moves past the matching end element, so the next ReadStartCell
                        // sees the next child.
                        if (archive.SkipToElementContent()) {
                            child.Restore(archive, restoreWhat);
                            if (owner != null)
                                owner.ConfigureNewChannel(found);
                            
                            archive.SkipToEndElement(archiveCellTypeName);
                            archive.Reader.ReadEndElement();
                        }
                    }

                    // One notification covers the whole batch; then the channels are sorted by
                    // offset and renamed by position.
                    Changed(ChangeReason.ChildAdd);
                    AssignChannelNames();
                }
            }
            finally {
                ISDB.SuspendConstraintResolution = prevSuspend;
            }
        }
        #endregion

        #region Manage Channel
        /// <summary>
        /// Returns a new array copied from sortedChannels in its current order, so callers can
        /// iterate it while channels are added or removed.
        /// </summary>
        public ACPRChannelParameterCells[] ChannelsCells {
            get {
                ACPRChannelParameterCells[] channels;
                using (ISDB.BeginImplicitTransaction()) {
                    channels = (ACPRChannelParameterCells[])sortedChannels.ToArray(typeof(ACPRChannelParameterCells));
                }
                return channels;
            }
        }

        /// <summary>
        /// Appends to the list and to the children without sorting or renaming, so order by offset
        /// holds only after Sort or AssignChannelNames. The returned name is the channel's name at
        /// that moment.
        /// </summary>
        public string AddChannel(IACPRChannelParameters channel,
                                 bool suppressNotification) {
            ACPRChannelParameterCells cell;
            string name;
            using (ISDB.BeginImplicitTransaction()) {
                cell = channel as ACPRChannelParameterCells;
                sortedChannels.Add(cell);
                AddChild(cell, suppressNotification);
                name = cell.Name;
            }
            return name;
        }

        /// <summary>
        /// The list is renamed before the cell is detached and disposed, so the remaining channels
        /// close the gap: removing U2 from U1..U3 renames the old U3 to U2.
        /// </summary>
        public void RemoveChannel(IACPRChannelParameters channel) {
            ACPRChannelParameterCells cell;
            using (ISDB.BeginImplicitTransaction()) {
                cell = channel as ACPRChannelParameterCells;
                sortedChannels.Remove(cell);
                AssignChannelNames();
                RemoveChild(cell);
                cell.Dispose();
            }
        }

        /// <summary>
        /// Clears children and list together, without disposing or renaming; Restore calls this to
        /// start from an empty collection.
        /// </summary>
        public void RemoveAllChannels() {
            using (ISDB.BeginImplicitTransaction()) {
                RemoveAllChildren();
                sortedChannels.Clear();
            }
        }

        /// <summary>
        /// With prefix "U" and offsets 5 MHz, -5 MHz and 0, the sort gives -5, 0, 5 MHz named U1,
        /// U2, U3, since numbering starts at 1. A null prefix leaves names and notifications
        /// untouched.
        /// </summary>
        public void AssignChannelNames() {
            if (autoNamePrefix != null) {
                using (ISDB.BeginImplicitTransaction()) {
                    sortedChannels.Sort();
                    for (int i=0; i<sortedChannels.Count; ++i) {
                        ACPRChannelParameterCells channel =
                            sortedChannels[i] as ACPRChannelParameterCells;
                        channel.Name = autoNamePrefix + (i + 1);
                    }
                    Changed(ChangeReason.ChildChange);
                }
            }
        }

        /// <summary>
        /// Reorders the list only; names and notifications stay as they are.
        /// </summary>
        public void Sort() {
            sortedChannels.Sort();
        }

        /// <summary>
        /// Searches the child cells rather than sortedChannels and returns the first channel whose
        /// Name matches, or null if none does.
        /// </summary>
        public ACPRChannelParameterCells FindByName(string name) {
            ACPRChannelParameterCells foundChannel = null;
            using (ISDB.BeginImplicitTransaction()) {
                foreach (ACPRChannelParameterCells child in Children.Values) {
                    if (child.Name == name) {
                        foundChannel = child;
                        break;
                    }
                }
            }
            return foundChannel;
        }
        #endregion

        #region Data
        private AdvancedACPRParameterCells owner;
        private String autoNamePrefix;
        /// <summary>
        /// Holds the same channel cells as the children, kept in step by AddChannel, RemoveChannel
        /// and RemoveAllChannels; its order is what ChannelsCells returns.
        /// </summary>
        private ArrayList sortedChannels = new ArrayList();
        #endregion
    }
}
