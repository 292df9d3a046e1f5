namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IInternalTableEditor.
	/// </summary>
	public interface IInternalTableEditor
	{
		/// <summary>
		/// Indexer into points.
		/// </summary>
		IInternalTableEditorPoint this[int index] { get; }

		/// <summary>
		/// Gets the number of segments.
		/// </summary>
		int SegmentsCount { get; }
		
		/// <summary>
		/// Gets the number of the points.
		/// </summary>
		int PointsCount { get; }

		/// <summary>
		/// Adds a point.
		/// </summary>
		/// <param name="x">Frequency</param>
		/// <param name="y">Limit</param>
		/// <param name="z">Description</param>
        /// <param name="skipSort">Yes to skip sorting by frequency, no to sort</param>
        /// <param name="segToAdd">segment to add data</param>
        void AddPoint(double x, double y, double z, bool skipSort, InternalTableEditorCell.PointCollectionCell segToAdd);

		/// <summary>
		/// FireEvent.
		/// </summary>
		void FireEvent(changeReasonTableEditor changeReason);

		/// <summary>
		/// FireEvent.
		/// </summary>
		void FireEvent(changeReasonTableEditor changeReason, double duplicateVal);

		/// <summary>
		/// SortLimitMasEntries.
		/// </summary>
        int SortPoint(bool checkValueInrange, bool doClip, bool cancelClipDuplicateSortKey, double orgSortKeyVal, bool checkRangeAllEntries, int columnToCheckRange, int lineToCheckRange);

		/// <summary>
		/// DeletePoint.
		/// </summary>
		void DeletePoint(IInternalTableEditorPoint point, bool pushForUndoButton);

		/// <summary>
		/// BeginPointEdit.
		/// </summary>
		void BeginPointEdit();

		/// <summary>
		/// EndPointEdit.
		/// </summary>
		void EndPointEdit();

		/// <summary>
		/// Undo.
		/// </summary>
		void Undo();

		/// <param name="triplet"></param>
        /// <param name="allowableEmptyPointsData">Use to allow empty segments if creating from scratch, otherwise
        /// empty segments will be frutrated from mySegemnts</param>
        void AddSegment(ISegment triplet, InitialPointsDataType allowableEmptyPointsData);

		/// <summary>
		/// DeleteSegment.
		/// </summary>
		void DeleteSegment(int segIndex);

		/// <summary>
		/// UpdatedSegments.
		/// </summary>
		ISegment[] UpdatedSegments();
		
		/// <summary>
		/// BackupedTableInformation.
		/// </summary>
		ITableInformation BackupedTableInformation { get; }

		/// <summary>
		/// BackupedSegments.
		/// </summary>
		ISegment[] BackupedSegments { get; }

		/// <summary>
		/// Snapshots the current segments and table information into BackupedSegments and
		/// BackupedTableInformation; the flag says whether to clear the backup instead.
		/// </summary>
		void BackupSegmentsAndTableInfo(bool clear);
		
		/// <summary>
		/// SelectedSegmentIndex.
		/// </summary>
		int SelectedSegmentIndex { set; get;}

		/// <summary>
		/// SelectedIndex.
		/// </summary>
		int SelectedIndex { set; get;}

		/// <summary>
		/// SelectedColumn.
		/// </summary>
		int SelectedSubitemColumn { set; get;}
        
		/// <summary>
		/// Returns the point collection for one segment, the same cell type AddPoint takes as its
		/// target segment.
		/// </summary>
		InternalTableEditorCell.PointCollectionCell GetSegment(int segIndex);

		/// <summary>
		/// SelectedPoint.
		/// </summary>
		IInternalTableEditorPoint SelectedPoint { get; }
		
		/// <summary>
		/// UndoAvailable.
		/// </summary>
		bool UndoAvailable { get; }

        /// <summary>
        /// set the deleted point stack to new/empty
        /// </summary>
        void ClearDeletedPointsStack();

		/// <summary>
		/// AcquisitionSpan.
		/// </summary>
		double AcquisitionSpan { get; set; }

		/// <summary>
		/// InsertMode.
		/// </summary>
		bool InsertMode { get; set; }		

		/// <summary>
		/// AddPointState.
		/// </summary>
		AddPointStateMode AddPointState { set; get;}

		/// <summary>
		/// SegemntOpMode.
		/// </summary>
		SegmentOpModeType SegemntOpMode { set; get;}

		/// <summary>
		/// MetaDataHolder.
		/// </summary>
		ITableInformation MetaDataHolder { set; get;}

		/// <summary>
		/// MinNumOfPointsEnableToDelete.
		/// </summary>
		int MinNumOfPointsEnableToDelete { set; get;}

		/// <summary>
		/// SetLimitType (Upper, Lower).
		/// </summary>
		void SetLimitType(int segIndex, WhichLimit limitType);

		/// <summary>
		/// LimitType (Upper, Lower).
		/// </summary>
		WhichLimit GetLimitType(int segIndex);

		/// <summary>
		/// AbsoluteTable.
		/// </summary>
		bool AbsoluteTable { set; get;}

		/// <summary>
		/// SortKeyColumn.
		/// </summary>
		SortKeyColumnNo SortKeyColumn { get;}

		/// <summary>
		/// Overwrites the selected point's three columns with frequency, limit and description
		/// values, matching the parameter order of AddPoint.
		/// </summary>
		void ModifySelectedPoint(double x, double y, double z);

		/// <summary>
		/// CheckDuplicateSortKeyValue.
		/// </summary>
		bool CheckDuplicateSortKeyValue(int selectedIndex, SortKeyColumnNo ColumnToCheck, out double duplicateVal);

		/// <summary>
		/// WaitePreviousAddPoint.
		/// </summary>
		bool WaitePreviousAddPoint { set; get;}

		/// <summary>
		/// NumOfOkToEndEditing.
		/// </summary>
		int NumOfOkToEndEditing { set; get;}

		/// <summary>
		/// LossOfFocusOccur.
		/// </summary>
		bool LossOfFocusOccur { set; get;}

		/// <summary>
		/// CancelAddPointDone.
		/// </summary>
		bool CancelAddPointDone  { set; get;}

		/// <summary>
		/// DetectedDataOutOfRange.
		/// </summary>
        IValueInformation DetectedDataOutOfRange { get; set; }

		/// <summary>
		/// OnChangeRequestI.
		/// </summary>
        InternalTableEditorCell.changeRequest OnChangeRequestI
		{
			// Handler through which the editor asks for change approval.
			get;
            // Settable so the owning cell can install or replace its change handler.
            set;
		}
	}

	/// <summary>
	/// One row of the table editor, with three numeric columns and a flag saying whether this row
	/// is the current selection.
	/// </summary>
	public interface IInternalTableEditorPoint
	{
		/// <summary>
		/// X.
		/// </summary>
		INumericParameter X { get; }

		/// <summary>
		/// Y.
		/// </summary>
		INumericParameter Y { get; }

		/// <summary>
		/// Z.
		/// </summary>
		INumericParameter Z { get; }

		/// <summary>
		/// Selected.
		/// </summary>
		bool Selected
		{
			// Read-only here; selection is changed through the editor's SelectedIndex, not through
			// the point.
			get;
		}
	}
}
