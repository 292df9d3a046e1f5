using System;
using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// InternalTableEditorCell.
	/// </summary>
	public class InternalTableEditorCell: IInternalTableEditor, IReadOnlyInternalTableEditor
	{
        #region Private Fields
             
        /// <summary>
        /// target delegate
        /// </summary>
		changeRequest changeRequestHandler;

        /// <summary>
        /// acq span
        /// </summary>
		private double acqSpan = 40.0E6;

        /// <summary>
        /// selected segment index
        /// </summary>
		private int m_selectedSegmentIndex;

        /// <summary>
        /// sorted segment
        /// </summary>
		ArrayList m_sortedSegments = new ArrayList();

        /// <summary>
        /// undo stack
        /// </summary>
		private Stack undoStack = new Stack();

        /// <summary>
        /// undo available flag
        /// </summary>
		private bool undoAvailable;

        /// <summary>
        /// pneding value changed flag
        /// </summary>
        private bool pendingValueChanged;

        /// <summary>
        /// selected subitem column
        /// </summary>
        private int m_selectedSubitemColumn;

        #endregion

        #region Constructor

        /// <summary>
        /// InternalTableEditorCell.
        /// </summary>
        /// <param name="userMetaData"> ITableInformation.</param>
        /// <param name="table"> Table.</param>
        public InternalTableEditorCell(ITableInformation userMetaData, Table table)
        {
            // The segments of the passed table are not loaded here; segments come in later through
            // AddSegment, which starts with no selected segment (-1).
            ISegment[] tripletTbl = table.Segments;

            //Create TableEditor parameters
            this.CreateTableEditorParam();

            //Create TableEditor's metadata
            this.m_metaDataHolder = userMetaData;

            //Create sortkeyColumn
            if (this.m_metaDataHolder.Val1Information.Sort)
            {
                // Only one column becomes the sort key, chosen in column order: the first column
                // whose Sort flag is set wins. If no column is marked, m_sortKeyColumnNo keeps its
                // default value.
                this.m_sortKeyColumnNo = SortKeyColumnNo.FirstColumn;
            }
            else
            {
                // The second and third columns are only considered when the table actually has
                // that many columns, so Val2Information and Val3Information are not read for
                // narrower tables.
                if (this.m_metaDataHolder.NumberColumns > 1 && this.m_metaDataHolder.Val2Information.Sort)
                {
                    this.m_sortKeyColumnNo = SortKeyColumnNo.SecondColumn;
                }
                else
                {
                    if (this.m_metaDataHolder.NumberColumns > 2 && this.m_metaDataHolder.Val3Information.Sort)
                    {
                        this.m_sortKeyColumnNo = SortKeyColumnNo.ThirdColumn;
                    }
                }
            }

			this.m_addPointState = AddPointStateMode.None;

            //Create sorted point collections
			this.m_segemntOpMode = SegmentOpModeType.AddingSegment;
			// Deleting a point is refused once the point count falls below this number, unless a
			// whole segment is being deleted.
			this.MinNumOfPointsEnableToDelete = userMetaData.MinNumberPoints;
			
            // The setter pushes the flag into the column metadata. Because the constructor set
            // m_selectedSegmentIndex to -1, the per-point range update in the setter is skipped
            // here.
            this.AbsoluteTable = table.Absolute;
        }

        #endregion
        #region Communication Members
	    /// <summary>
	    /// changeRequest.
	    /// </summary>
	    /// <param name="sender"> IInternalTableEdito object.</param>
	    /// <param name="e"> changeRequestEvent.</param>
		public delegate void changeRequest(object sender, ChangeRequestEventArgs e);

		/// <summary>
		/// OnChangeRequest create EventHandler for inform change of item.
		/// </summary>
		public event changeRequest OnChangeRequest
		{
			// The Synchronized attribute locks on this instance, so adding and removing handlers
			// from several threads does not lose a subscription. Raising the event does not take
			// this lock.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
			{
				changeRequestHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
			{
				changeRequestHandler -= value;
			}
		}

		#endregion

		#region Query Members

		/// <summary>
		/// this -It return IInternalTableEditorPoint for requested index.
		/// </summary>
		/// <param name="index1"></param>
		/// <returns></returns>
		IInternalTableEditorPoint IInternalTableEditor.this[int index1]
		{
			get 
			{ 
				if (m_selectedSegmentIndex == -1)
				{
					return null;
				}

				// Only the selected segment is indexed. A negative or too-large index1 is passed
				// straight to the collection.
				return ((PointCollectionCell)GetSegment(m_selectedSegmentIndex))[index1]; 
			}
		}

		/// <summary>
		/// SegmentsCount.
		/// </summary>
		public int SegmentsCount 
		{
			get 
			{ 
				return m_sortedSegments.Count; 
			}
		}

		/// <summary>
		/// Number of points on the selected segment.
		/// </summary>
		public int PointsCount
		{
			get 
			{ 
				if (m_selectedSegmentIndex == -1)
				{
					return -1;
				}

				// Returns -1, not 0, when no segment is selected. Callers that compare this with
				// limits get -1 in that case.
				return ((PointCollectionCell)GetSegment(m_selectedSegmentIndex)).PointCount; 
			}
		}


		/// <summary>
		/// for pointData to find which column could be a sort key indicator for this table.
		/// </summary>
		public SortKeyColumnNo SortKeyColumn
		{
			get 
			{ 
				return this.m_sortKeyColumnNo; 
			}
		}

		#endregion
        #region Bussiness Rule Members
        
        /// <summary>
        /// Adds tripletTbl to TableEditor apps.
        /// </summary>
        /// <param name="tripletTbl"> ISegment.</param>
	    /// <param name="allowableEmptyPointsData"> InitialPointsDataType.</param>
		public void AddSegment(ISegment tripletTbl, InitialPointsDataType allowableEmptyPointsData)
		{
			// With MinNumberPoints above zero, an empty initial segment would start with fewer
			// points than the minimum, so no segment is added at all.
			if (allowableEmptyPointsData == InitialPointsDataType.ExhibitEmptyPointsData &&
				tripletTbl == null && this.MinNumOfPointsEnableToDelete > 0)
			{
				return; 
			}
		
			// Every limit above one is clamped to one, so at most one segment ever exists. A limit
			// of zero or less is kept as given, and then the count check below never matches it.
			int maxNumSegment = this.MetaDataHolder.MaxNumberSegments;

			if (maxNumSegment > 1)
			{
				maxNumSegment = 1;
			}

			if (this.SegmentsCount == maxNumSegment)
			{
				return;
			}

			PointCollectionCell	newSeg = new PointCollectionCell();

			// The points are loaded into newSeg before it is added to m_sortedSegments. While
			// loading, PointsCount still reads the previous selection (-1 on the first add), so
			// the per-point maximum check sees -1.
			SetSegment(tripletTbl, newSeg);
	
			m_sortedSegments.Add(newSeg);

			// SortSegments also selects newSeg, so m_selectedSegmentIndex points at it before
			// Using is set.
			SortSegments(newSeg);

			GetSegment(m_selectedSegmentIndex).Using = true;

			this.SegemntOpMode = SegmentOpModeType.EditingSegemnt;

			this.FireEvent(changeReasonTableEditor.RealTimeValueChanged);
		}

		/// <summary>
		/// Removes segment.
		/// </summary>
		/// <param name="segIndex"></param>
		public void DeleteSegment(int segIndex)
		{
			// Segments are removed by reference and the selection moves back one. For example,
			// deleting index 0 of one segment leaves -1; deleting with two segments left at index
			// 1 moves to 0.
			PointCollectionCell deleteTargetSeg = GetSegment(segIndex);

			m_sortedSegments.Remove(deleteTargetSeg);
        
			this.m_selectedSegmentIndex--;
		
			// If segments remain and the index went below zero, the first segment is selected
			// instead.
			if (m_sortedSegments.Count != 0 && this.m_selectedSegmentIndex == -1)
			{
				this.m_selectedSegmentIndex = 0;
			}

			// GetSegment returns null for -1, and SortSegments then only runs its null-safe
			// branches.
			deleteTargetSeg = GetSegment(m_selectedSegmentIndex);
			
			SortSegments(deleteTargetSeg);
                    
			// The segment that stays selected after a delete is marked as not in use.
			if (m_selectedSegmentIndex > -1)
			{
				PointCollectionCell previousSeg = GetSegment(m_selectedSegmentIndex);

				previousSeg.Using = false;
			}
			if (this.SelectedSegmentIndex == -1)
			{
				this.SegemntOpMode = SegmentOpModeType.AddingSegment;
			}
			else
			{
				this.SegemntOpMode = SegmentOpModeType.EditingSegemnt;
			}	
		}
		#endregion

        #region IInternalTableEditor member methods
        /// <summary>
		/// Data adding method on selected segemnt.
		/// </summary>
		/// <param name="x"> Point's x-axis column value.</param>
		/// <param name="y"> Point's y-axis column value.</param>
		/// <param name="z"> Point's z-axis column value.</param>
		/// <param name="segToAdd"> SegmentCell.</param>
		public void AddPoint(double x, double y, double z, PointCollectionCell segToAdd)
		{
			// By default points are added with sorting, so the new point takes its sorted
			// position.
			this.AddPoint(x, y, z, false, segToAdd);
		}
		/// <summary>
		/// Data adding method on selected segemnt.
		/// </summary>
        /// <param name="x"> Point's x-axis column value.</param>
		/// <param name="y"> Point's y-axis column value.</param>
		/// <param name="z"> Point's z-axis column value.</param>
		/// <param name="skipSort"> modify mode flags </param>
		/// <param name="segToAdd">PointCollectionCell.</param>
		public void AddPoint(double x, double y, double z, bool skipSort, PointCollectionCell segToAdd)
		{
			//Maximum Num of points.
			if (this.PointsCount >= this.MetaDataHolder.MaxNumberPoints)
			{
				// Once the selected segment is full, the point is dropped without any event.
				return;//Actually,View's TextBox & LabelPointsCount is on Read only.
			}

			InternalTableEditorPointCell point = new InternalTableEditorPointCell(x, y, z, this.m_sortKeyColumnNo);
			point.SetColumnAttribute(this.m_metaDataHolder);

			// SelectedIndex is the anchor: the point goes in right after the current selection. It
			// is read from the selected segment even when segToAdd is another collection.
			segToAdd.AddPoint(point, this.SelectedIndex);

			// skipSort leaves the point in insertion order. The caller must sort before relying on
			// order.
			if (skipSort == false)
			{
				segToAdd.SortPoint();
			}

			if(changeRequestHandler != null)
			{
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
			}

			// The selection is set after sorting, so it follows the new point to its sorted
			// position.
			this.SelectedIndex = segToAdd.IndexOf(point);

			// A full segment raises SegemntIsFullPoints instead of PointsNumChanged. Only one of
			// the two fires per add.
			if (this.PointsCount >= this.MetaDataHolder.MaxNumberPoints)
			{
				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.SegemntIsFullPoints));
				}

				return;
			}

			if(changeRequestHandler != null)
			{
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.PointsNumChanged));
			}	
		}

		/// <summary>
		/// Point modifying method.
		/// </summary>
		/// <param name="x"> Point's x-axis column value.</param>
		/// <param name="y"> Point's y-axis column value.</param>
		/// <param name="z"> Point's z-axis column value.</param>
		public void ModifySelectedPoint(double x, double y, double z)
		{
			//Which point will be modified.
			InternalTableEditorPointCell targetPointCell = 
				(InternalTableEditorPointCell)GetSegment(this.SelectedSegmentIndex)[this.SelectedIndex];

			// Points are stored by reference. Editing means deleting the old cell and inserting a
			// new one, so the selection must be moved to the new cell.
			bool focusFollowsModifiedPoint = false;

			// This compares the target with itself through SelectedIndex. It holds whenever
			// SelectedIndex is a valid position.
			if (GetSegment(this.SelectedSegmentIndex).IndexOf(targetPointCell) == this.SelectedIndex)
			{//if selected column is sort key column, the selected point may changed when modify a point.
			 //So, I save focued point to prepare for incurrence of such event.
				focusFollowsModifiedPoint = true;
			}

			GetSegment(this.SelectedSegmentIndex).DeletePoint(targetPointCell);

			//Actual adding new point data.
			InternalTableEditorPointCell newCell =new InternalTableEditorPointCell(x, y, z, this.SortKeyColumn);
			newCell.SetColumnAttribute(this.MetaDataHolder);

			// The new cell goes at the end position, and sorting below moves it to its sorted
			// place.
			GetSegment(this.SelectedSegmentIndex).AddPoint(newCell, GetSegment(this.SelectedSegmentIndex).PointCount - 1);

			if (focusFollowsModifiedPoint)
			{
				targetPointCell = newCell;
			}

			// Sorting can move the edited point when its sort key changed. The index is read again
			// after the sort.
			GetSegment(this.SelectedSegmentIndex).SortPoint();

			//if selected column is sort key column, the selected point may changed when modify a point.
			this.SelectedIndex = GetSegment(this.SelectedSegmentIndex).IndexOf(targetPointCell);
		}

		/// <summary>
		/// FireChangEvent.
		/// </summary>
		/// <param name="changeReason"> changeReasonTableEditor.</param>
		/// <param name="duplicateVal"> duplecate key value.</param>
		public void FireEvent(changeReasonTableEditor changeReason, double duplicateVal)
		{
			if(changeRequestHandler != null)
			{
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReason, duplicateVal));		
			}
		}

		/// <summary>
		/// FireChangEvent.
		/// </summary>
        /// <param name="changeReason"> changeReasonTEableEditor.</param>
		public void FireEvent(changeReasonTableEditor changeReason)
		{
			if (changeRequestHandler != null)
			{
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReason));		
			}
		}


		/// <summary>
		/// Point sorting method.
		/// </summary>
		/// <param name="checkValueInrange"> check clip flag.</param>
		/// <param name="doClip"> do clip flag.</param>
		/// <param name="cancelClipDuplicateSortKey"> cancel clip duplicate sort key flag.</param>
		/// <param name="orgSortKeyVal"> original sort key val before modify point.</param>
		/// <param name="checkRangeAllEntries"> check all entries flag.</param>
		/// <param name="columnToCheckRange"> column number should be checked.</param>
		/// <param name="lineToCheckRange"> line(index) number should be checked.</param>
		/// <returns>count of entry out of acceptable range.</returns>
		public int SortPoint(
			bool checkValueInrange, 
			bool doClip, 
			bool cancelClipDuplicateSortKey, 
			double orgSortKeyVal, 
			bool checkRangeAllEntries, 
			int columnToCheckRange, 
			int lineToCheckRange)
		{
			// With no segment selected there is nothing to check, so 0 (nothing out of range) is
			// returned.
			if (this.m_selectedSegmentIndex == -1)
			{
				return 0;
			}

			int countOutOfRange = 0;
            
			if(checkValueInrange)
			{
				// Range checks run before sorting. Clipping can change sort keys, and the sort
				// below then puts the clipped points in order.
				countOutOfRange = this.ClipValuesInRange(
					GetSegment(this.m_selectedSegmentIndex), 
					doClip, 
					cancelClipDuplicateSortKey, 
					orgSortKeyVal, 
					checkRangeAllEntries, 
					columnToCheckRange, 
					lineToCheckRange);
			}

			// Clipping raises ClippedValueOutOfRange. Only detecting without clipping raises
			// DetectedValueOutOfRange. Either way ValueChanged follows, but only outside insert
			// mode.
			if (countOutOfRange > 0)
			{
				if (doClip == true)
				{
					if(changeRequestHandler != null)
					{
						changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.ClippedValueOutOfRange));
					}
				}
				else
				{
					if(changeRequestHandler != null)
					{
						changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.DetectedValueOutOfRange));
					}
				}
				
				if (this.InsertMode == false)
				{//To fire value changed so that data apply.
					if (changeRequestHandler != null)
					{
						changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
					}
				}
			}

			// The selected cell is kept by reference across the sort, so the selection follows the
			// same point.
			InternalTableEditorPointCell targetPointCell = 
				((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex))[this.SelectedIndex];

			GetSegment(this.m_selectedSegmentIndex).SortPoint();

			// The pending "move" edit states become "focused" once the sort has placed the point.
			// Each X, Y or Z state maps to its matching focused state.
			if (this.m_addPointState == AddPointStateMode.MoveIndexToEditX)
			{
				this.m_addPointState = AddPointStateMode.FocusedIndexToEditX;
			}
			if (this.m_addPointState == AddPointStateMode.MoveIndexToEditY)
			{
				this.m_addPointState = AddPointStateMode.FocusedIndexToEditY;
			}
			if (this.m_addPointState == AddPointStateMode.MoveIndexToEditZ)
			{
				this.m_addPointState = AddPointStateMode.FocusedIndexToEditZ;
			}

			//To encounter Sort key moving. 
			this.SelectedIndex = GetSegment(this.m_selectedSegmentIndex).IndexOf(targetPointCell);

			return countOutOfRange;
		}

		/// <summary>
		/// Point Deletion method.
		/// . after delete point, selected in here...
		/// </summary>
		/// <param name="point"> point to delete.</param>
		/// <param name="pushForUndoButton"> push value in undo button.</param>
		public void DeletePoint(IInternalTableEditorPoint point, bool pushForUndoButton)
		{
			//No Editors or points.
			if (this.m_selectedSegmentIndex == -1)
			{
				return;
			}
			if (this.PointsCount == 0)
			{
				return;
			}
			// Below the minimum, a delete that records undo is refused unless a segment is being
			// deleted. Deletes without undo still go through.
			if (this.PointsCount < this.MinNumOfPointsEnableToDelete
				&& this.m_segemntOpMode != SegmentOpModeType.DeletingSegment)
			{
				if (pushForUndoButton)
				{
					return;
				}
			}
			if (point == null)
			{
				return;
			}

			if (pushForUndoButton)
			{
				// The point is pushed before it is removed, so Undo can add its values back.
				this.PushDeletedPoints(point as InternalTableEditorPointCell);
			}
            
			//Point deletion
			((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex)).DeletePoint(point as InternalTableEditorPointCell);
			// If the selection pointed at the removed last row, it now equals the count and is
			// moved back one. For example, 5 points with index 4 selected become 4 points with
			// index 3.
			if (GetSegment(this.m_selectedSegmentIndex).PointCount == this.SelectedIndex)
			{//Translate focused index because entry count is reduced by one.
				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
				}
				
				this.SelectedIndex = this.SelectedIndex - 1;
			}

			if (this.SelectedIndex != -1)
			{
				// The point at the new selection is marked as focused again after the removal.
				GetSegment(m_selectedSegmentIndex)[this.SelectedIndex].Select(true);
				
				InternalTableEditorPointCell targetPointCell = 
					((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex))[this.SelectedIndex];

				((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex)).SortPoint();
				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
				}
				this.SelectedIndex = GetSegment(this.m_selectedSegmentIndex).IndexOf(targetPointCell);
			}

			// SegmentIsFewToDeletePoint fires when the count has reached or fallen below the
			// minimum, so the view can disable deleting. PointsNumChanged always fires afterwards.
			if (this.PointsCount <= this.MinNumOfPointsEnableToDelete)
			{
                if(changeRequestHandler != null)
                {
                    changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.SegmentIsFewToDeletePoint));
                }
			}
			if(changeRequestHandler != null)
			{
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.PointsNumChanged));
			}		
		}

		/// <summary>
		/// Duplicated sort key value checking method.
		/// </summary>
		/// <param name="selectedIndex"> current index.</param>
		/// <param name="ColumnToCheck"> SortKeyColumnNo which column should be checked.</param>
		/// <param name="duplicateVal"> if found duplecate key value, return here.</param>
		/// <returns> found true.</returns>
		public bool CheckDuplicateSortKeyValue(int selectedIndex, SortKeyColumnNo ColumnToCheck, out double duplicateVal)
		{
			bool ret = false;

			duplicateVal = 0.0;

			// The point at selectedIndex is compared with every other point. Only the column
			// chosen as sort key is checked, and only when duplicates are not allowed for that
			// column.
			IInternalTableEditorPoint baceTargetPoint = GetSegment(this.SelectedSegmentIndex)[selectedIndex];

			for (int index=0; index<GetSegment(this.SelectedSegmentIndex).PointCount; index++)
			{
				IInternalTableEditorPoint targetPoint = GetSegment(this.SelectedSegmentIndex)[index];

				if (ColumnToCheck == SortKeyColumnNo.FirstColumn
					|| ColumnToCheck == SortKeyColumnNo.AnyColumn)
				{
					if (this.SortKeyColumn == SortKeyColumnNo.FirstColumn)
					{
						if (this.MetaDataHolder.Val1Information.DuplicatesAllowed == false)
						{
							// Selected points are skipped, so the point being edited, which
							// carries the selection, is not counted against itself.
							if ((baceTargetPoint.X.Value == targetPoint.X.Value) && (targetPoint.Selected == false))
							{
								if (selectedIndex != index)
								{
                                    duplicateVal = targetPoint.X.Value;
									
                                    // The first duplicate found ends the search. Its value is
                                    // returned through duplicateVal, which stays 0.0 when nothing
                                    // is found.
                                    return ret = true;
								}
							}
						}
					}
				}

				if (ColumnToCheck == SortKeyColumnNo.SecondColumn
					|| ColumnToCheck == SortKeyColumnNo.AnyColumn)
				{
					if (this.SortKeyColumn == SortKeyColumnNo.SecondColumn)
					{
						if (this.MetaDataHolder.Val2Information.DuplicatesAllowed == false)
						{
							if ((baceTargetPoint.Y.Value == targetPoint.Y.Value) && targetPoint.Selected == false)
							{
								if (selectedIndex != index)
								{
                                    duplicateVal = targetPoint.Y.Value;
									
                                    return ret = true;
								}
							}
						}
					}
				}

				if (ColumnToCheck == SortKeyColumnNo.ThirdColumn
					|| ColumnToCheck == SortKeyColumnNo.AnyColumn)
				{
					if (this.SortKeyColumn == SortKeyColumnNo.ThirdColumn)
					{
						if (this.MetaDataHolder.Val3Information.DuplicatesAllowed == false)
						{
							if ((baceTargetPoint.Z.Value == targetPoint.Z.Value) && targetPoint.Selected == false)
							{
								if (selectedIndex != index)
								{
									duplicateVal = targetPoint.Z.Value;
									
                                    return ret = true;
								}
							}
						}
					}
				}
			}

			return ret;
		}
        
		/// <summary>
		/// Point's modifying is will be started.
		/// </summary>
		public void BeginPointEdit()
		{

		}

		/// <summary>
		/// Point's modifying is will be ended.
		/// </summary>
		public void EndPointEdit()
		{

		}

		/// <summary>
		/// Restores the last deleted point.
		/// </summary>
		public void Undo()
		{
			// Undo needs a non-empty stack and a selected segment. The values are added again as a
			// new point, so it is re-sorted and does not return to its old position.
			this.PopDeletedPoints();
		}
        #endregion

        #region IInternalTableEditor members

        #region Editing parameter

        /// <summary>
		/// Get or set the check mark of "insert" checkbox.
		/// If this value is set 'True', the Add button will behave inserting point mode.
		/// (default:false)
		/// </summary>
		public bool InsertMode
		{
			get
			{
				return m_insertMode;
			}
			set
			{
				m_insertMode = value;

				// Only switching insert mode on raises InsertModeChecked; switching it off raises
				// nothing.
				if (value)
				{
					if (this.changeRequestHandler != null)
					{
						changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.InsertModeChecked));
					}
				}
			}
		}

        /// <summary>
        /// add point state mode
        /// </summary>
        private AddPointStateMode m_addPointState;

        /// <summary>
        /// Get or set the AddPointState specific editing cell mode.
        /// There is some link with AddingPointNoState.
        /// Adding state fires corresponding cell editor modes.
        /// Changed by adding state changes AddingPointNoState.
        /// </summary>
        public AddPointStateMode AddPointState
        {
            get
            {
                return this.m_addPointState;
            }
            set
            {
                this.m_addPointState = value;
            }
        }

        /// <summary>
        /// segment's operation mode
        /// </summary>
        private SegmentOpModeType m_segemntOpMode;

        /// <summary>
        /// Get or set the segment's Opration Mode of TableEditor. (default:AddingSegment)
        /// </summary>
        public SegmentOpModeType SegemntOpMode
        {
            get
            {
                return this.m_segemntOpMode;
            }
            set
            {
                this.m_segemntOpMode = value;
            }
        }
		#endregion

		#region Segment for IInternalTableEditor and PointCollectionCell
        /// <summary>
        /// Returns limit segment's type.
        /// </summary>
        /// <param name="segIndex"> segment index.</param>
        /// <returns> WhichLimit.</returns>
		public WhichLimit GetLimitType(int segIndex)
		{
			// An empty table or an out-of-range index reports Lower rather than throwing. A
			// negative index is not caught here.
			if (this.SegmentsCount == 0)
			{
				return WhichLimit.Lower;
			}

			if (segIndex >= this.SegmentsCount)
			{
				return WhichLimit.Lower;
			}

			return this.GetSegment(segIndex).LimitType;
		}

        /// <summary>
        /// Sets limit segment's type.
        /// </summary>
        /// <param name="segIndex"> segment index.</param>
        /// <param name="limitType"> WhichLimit.</param>
		public void	SetLimitType(int segIndex, WhichLimit limitType)
		{
			if (this.SegmentsCount == 0)
			{
				return;
			}

			if (segIndex >= this.SegmentsCount)
			{
				return;
			}

			// The event only fires on a real change, so setting the same type again raises
			// nothing.
			if (this.GetSegment(segIndex).LimitType != limitType)
			{
				this.GetSegment(segIndex).LimitType = limitType;

				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(
						changeReasonTableEditor.SelectedLimitTypeChanged));
				}
			}
		}
		#endregion

		#region Parameters to control TableEditor

        /// <summary>
        /// absolute table flag.
        /// </summary>
		private bool m_absoluteTable = true;

        /// <summary>
        /// Get or set flag absolute or relative.
        /// </summary>
        public bool AbsoluteTable
        {
            get
            {
                return this.m_absoluteTable;
            }
            set
            {
				this.m_absoluteTable = value;

				// Only the first column follows the absolute/relative flag. The second and third
				// columns are always forced to absolute.
				bool changed = false;

				if (this.m_metaDataHolder.Val1Information != null)
				{
					if (this.m_metaDataHolder.Val1Information.Absolute != value)
					{
						changed = true;
					}

					this.m_metaDataHolder.Val1Information.Absolute = value;
				}
				if (this.m_metaDataHolder.Val2Information != null)
				{
					this.m_metaDataHolder.Val2Information.Absolute = true;
				}
				if (this.m_metaDataHolder.Val3Information != null)
				{
					this.m_metaDataHolder.Val3Information.Absolute = true;
				}

				// When the flag changes, points already in the selected segment get the new
				// first-column range. The other columns keep their ranges.
				if (changed && this.SelectedSegmentIndex != -1)
				{//attributes is translated to each point.
					if (GetSegment(this.SelectedSegmentIndex).PointCount > 0)
					{
						for (int index=0; index<GetSegment(this.SelectedSegmentIndex).PointCount; index++)
						{
							IInternalTableEditorPoint iPoint = GetSegment(this.SelectedSegmentIndex)[index];
							((FormatterNumberWithDispAttr)iPoint.X).Max = this.m_metaDataHolder.Val1Information.Maximum;
							((FormatterNumberWithDispAttr)iPoint.X).Min = this.m_metaDataHolder.Val1Information.Minimum;
						}
					}
				}
            }
        }
		#endregion

		#region Methods for table edit

		/// <summary>
		/// The method to get the segments to outside. For return to the device, etc.
		/// However, this may not be called outside of BasicApp's program instance, saving memory. That is, used only by BasicApps internally.
		/// </summary>
		/// <returns> ISegment.</returns>
		public ISegment[] UpdatedSegments()
		{
			// Export gives a snapshot of the points copied into Triplet elements. Segments are
			// renumbered 0..n-1 in their current order.
			int segCount = this.m_sortedSegments.Count;
			TableEditor_ISegment[] temp = new TableEditor_ISegment[segCount];
			for (int index=0; index<segCount; index++)
			{
				temp[index] = new TableEditor_ISegment();
				temp[index].Number = index;
				temp[index].LimitType = this.GetSegment(index).LimitType;
				int pointNo = GetSegment(index).PointCount;
				temp[index].Points = new Triplet[pointNo];
				for (int pointIndex=0; pointIndex< pointNo; pointIndex++)
				{
					IInternalTableEditorPoint point = GetSegment(index)[pointIndex];
					temp[index].Points[pointIndex].Val1 = point.X.Value;
					temp[index].Points[pointIndex].Val2 = point.Y.Value;
					temp[index].Points[pointIndex].Val3 = point.Z.Value;
				}
			}

			return temp;
		}
		#endregion

		#region Methods for BasicApp and TableComparator
        /// <summary>
        /// backup table information
        /// </summary>
		private ITableInformation m_backupTableInfo;

        /// <summary>
        /// backup segment data
        /// </summary>
		private ISegment[] m_backupSegmentsData;

        /// <summary>
        /// backup absolute table flag
        /// </summary>
		private bool m_backupAbsoluteTable = true;

		/// <summary>
		/// backup information of this table
		/// </summary>
		/// <param name="clear">is backup information clear or not</param>
		public void BackupSegmentsAndTableInfo(bool clear)
		{
			// The old backup is always dropped first, so calling with clear=true just removes it.
			if (this.m_backupTableInfo != null)
			{
				this.m_backupTableInfo = null;
			}

			if (this.m_backupSegmentsData != null)
			{
				this.m_backupSegmentsData = null;
			}

			if (clear)
			{
				return;
			}

			TableEditor_ITableInformation tableInfo = new TableEditor_ITableInformation();

			tableInfo.LimitSegments = this.m_metaDataHolder.LimitSegments;
			tableInfo.SupportRelative = this.m_metaDataHolder.SupportRelative;
			tableInfo.NumberColumns = this.m_metaDataHolder.NumberColumns;
			tableInfo.MaxNumberPoints = this.m_metaDataHolder.MaxNumberPoints;
			tableInfo.MinNumberPoints = this.m_metaDataHolder.MinNumberPoints;
			tableInfo.MaxNumberSegments = this.m_metaDataHolder.MaxNumberSegments;

			// Value information for each column is copied only for columns the table has, so
			// unused columns stay unset in the backup.
			if (this.m_metaDataHolder.NumberColumns > 0)
			{
				ValueInformation info = new ValueInformation(((ITableInformation)this.m_metaDataHolder).Val1Information);
				tableInfo.Val1Information = info;
			}
			if (this.m_metaDataHolder.NumberColumns > 1)
			{
			    ValueInformation info = new ValueInformation(((ITableInformation)this.m_metaDataHolder).Val2Information);
			    tableInfo.Val2Information = info;
			}
			if (this.m_metaDataHolder.NumberColumns > 2)
			{
				ValueInformation info = new ValueInformation(((ITableInformation)this.m_metaDataHolder).Val3Information);
				tableInfo.Val3Information = info;
			}

			this.m_backupTableInfo = tableInfo;
			// UpdatedSegments builds new Triplet arrays, so later edits do not change the
			// backed-up points.
			this.m_backupSegmentsData = this.UpdatedSegments();

			this.m_backupAbsoluteTable = this.m_absoluteTable;
		}

        /// <summary>
        /// backuped segments -property
        /// </summary>
		public ISegment[] BackupedSegments
		{
			get 
			{ 
				return m_backupSegmentsData; 
			}
		}

        /// <summary>
        /// information of backuped table -property
        /// </summary>
		public ITableInformation BackupedTableInformation
		{
			get 
			{ 
				return m_backupTableInfo; 
			}
		}

		#endregion

		#region Segment and point selection control

        /// <summary>
        /// selected segment index.
        /// </summary>
        public int SelectedSegmentIndex
        {
            get 
            { 
                return m_selectedSegmentIndex; 
            }
            set
            {   

                // Setting the same index again returns early and raises no events.
                if( m_selectedSegmentIndex == value )
                {
                    return;
                }
                
			    m_selectedSegmentIndex = value;
                
                // Focus marks are applied to the new segment's points using that segment's own
                // stored SelectedIndex.
                if (value != -1)
                {
					//Setting focused point setting mode.
					for (int index=0; index<this.PointsCount; index++)
					{
						InternalTableEditorPointCell point =
							((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex))[index];

						bool focusStateOpt = (index == this.SelectedIndex) ? true : false;
						point.Select(focusStateOpt);
					}
                }
                // Four notifications fire in a fixed order: ValueChanged, SelectedIndexChanged,
                // SelectedSegmentIndexChanged, SelectedLimitTypeChanged.
                if(changeRequestHandler != null)
                {
                    changeRequestHandler(this,new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
                }
                if (changeRequestHandler != null)
                {
                    changeRequestHandler(this,new ChangeRequestEventArgs(changeReasonTableEditor.SelectedIndexChanged));
                }
                if(changeRequestHandler != null)
                {
                    changeRequestHandler(this,new ChangeRequestEventArgs(changeReasonTableEditor.SelectedSegmentIndexChanged));
                }
                if(changeRequestHandler != null)
                {
                    changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.SelectedLimitTypeChanged));
                }
            }
        }

        /// <summary>
        /// selected index.
        /// </summary>
        public int SelectedIndex
        {
            get 
            { 
                if (m_selectedSegmentIndex == -1)
                {
                    return -1;
                }
                return ((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex)).LocalSelectedIndex;
            }
            set
            {
                if (this.m_selectedSegmentIndex == -1)
                {
                    return;
                }

                // When no segment is selected in the op mode, only clearing to -1 is accepted.
                if (this.SegemntOpMode == SegmentOpModeType.UnSelectedSegmentSate 
                    && value != -1)
                {
                    return;
                }
                
                if (((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex)).LocalSelectedIndex == value)
				{
					return;
				}

                ((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex)).LocalSelectedIndex = value;
				
                // Setting -1 clears the stored index but leaves the old points' focus marks as
                // they were.
                if (value != -1)
				{//Setting focused point setting mode.
					for (int index=0; index<this.PointsCount; index++)
					{
						InternalTableEditorPointCell point =
							((PointCollectionCell)GetSegment(this.m_selectedSegmentIndex))[index];

						bool focusStateOpt = (index == value) ? true : false;
						point.Select(focusStateOpt);
					}
				}
				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.SelectedIndexChanged));
				}
            }
        }

		/// <summary>
        /// Get or set the Selected Subitem Column of the Internal TableEditor.
		/// default:First column (0)
        /// </summary>
		public int SelectedSubitemColumn
        {
            get
            {
                return m_selectedSubitemColumn;
            }
            set
            {
                // With no segment selected the column change is ignored, and the value stays at
                // its last setting.
                if (m_selectedSegmentIndex == -1)
				{
					return;
				}

				if (m_selectedSubitemColumn == value)
				{
					return;
				}

				m_selectedSubitemColumn = value;

				if(changeRequestHandler != null)
				{
					changeRequestHandler(this,new ChangeRequestEventArgs(changeReasonTableEditor.SelectedSubitemPosChanged));
				}
            }
        }

		/// <summary>
		/// Returns This segmenbt's point collection.
		/// </summary>
		/// <param name="segIndex"></param>
		/// <returns></returns>
        public PointCollectionCell GetSegment(int segIndex)
		{
			// Negative indexes give null instead of throwing. Indexes past the end throw from the
			// ArrayList.
			if (segIndex <0 )
			{
				return null;
			}
			return (PointCollectionCell)m_sortedSegments[segIndex];
		}
            
		/// <summary>
		/// Returns currently focused(selected) point.
		/// </summary>
		public IInternalTableEditorPoint SelectedPoint
		{
            get
            {
                if (m_selectedSegmentIndex == -1)
                {
                    return null;
                }

                // A stale or -1 selection gives null rather than an out-of-range exception.
                if (this.SelectedIndex < 0 || this.SelectedIndex >= GetSegment(this.m_selectedSegmentIndex).PointCount)
                {
                    return null;
                }
                return GetSegment(this.m_selectedSegmentIndex)[SelectedIndex];
			}
        }
		#endregion	

		#region Undo and Undostack member methods and property

        /// <summary>
        /// UndoAvailable property.
        /// </summary>
        public bool UndoAvailable
        {
            get { return undoAvailable; }
        }  

		/// <summary>
		/// Undo stack clear method.
		/// </summary>
		public void ClearDeletedPointsStack()
		{
			this.undoStack.Clear();
			this.UpdateUndoAvailable();
		}
		#endregion

		#region Methods for value or range control
		/// <summary>
		/// Get or set the AcquisitionSpan and limit range of CMPLX.
		/// </summary>
		public double AcquisitionSpan
		{
			get
			{
				return this.acqSpan;
			}
			set
			{
				if (m_selectedSegmentIndex == -1)
				{
					return;
				}

				this.acqSpan = value;
				// The first column is limited to plus or minus half the span around zero. For
				// example, the default of 40.0E6 gives limits of -20.0E6 to +20.0E6. Only points
				// already present are updated, and nothing happens while no segment is selected.
				double span = this.acqSpan / 2;

				for (int pointIndex=0; pointIndex<GetSegment(this.m_selectedSegmentIndex).PointCount; pointIndex++)
				{
					IInternalTableEditorPoint tmpPoint = GetSegment(this.m_selectedSegmentIndex)[pointIndex];
					tmpPoint.X.Minimum = -span;
					tmpPoint.X.Maximum = span;
				}
			}
		}

        /// <summary>
        /// This TableEditor's table information. -MetaDataHolder
        /// </summary>
		private ITableInformation m_metaDataHolder;
        
		/// <summary>
		/// Get or set the tableInformation.
		/// </summary>
		public ITableInformation MetaDataHolder
		{
			get
			{
				return this.m_metaDataHolder;
			}
			set
			{
				this.m_metaDataHolder = value;
			}
		}

        /// <summary>
        /// sortkeycolmnno.
        /// </summary>
		private SortKeyColumnNo m_sortKeyColumnNo;

        /// <summary>
        /// insert mode flag
        /// </summary>
        private bool m_insertMode;
		
        /// <summary>
        /// minimum number of points enable to dele -ability
        /// </summary>
		private int m_minNumOfPointsEnableToDelete;

        /// <summary>
        /// minimum number of points enable to delete -property
        /// </summary>
        public int MinNumOfPointsEnableToDelete
        {
            get { return m_minNumOfPointsEnableToDelete; }
            set { m_minNumOfPointsEnableToDelete = value; }
        }

		/// <summary>
		/// Getset added point state flag.
		/// </summary>
		private bool m_waitePreviousAddPoint;

        /// <summary>
        /// Get or set the m_waitePreviousAdPoint -property
        /// </summary>
		public bool WaitePreviousAddPoint
		{
			get
			{
				return this.m_waitePreviousAddPoint;
			}
			set
			{
				this.m_waitePreviousAddPoint = value;
			}
		}

		/// <summary>
		/// Get or set the nume of ok to end.
		/// </summary>
		private int m_numOfOkToEndEditing;

		/// <summary>
		/// Get or set the NumOfOkToEndEditing property.
		/// </summary>
		public int NumOfOkToEndEditing
		{
			get
			{
				return this.m_numOfOkToEndEditing;
			}
			set
			{
				this.m_numOfOkToEndEditing = value;
			}
		}
	
		/// <summary>
		/// Flag of losing focus occured when cancel point editing after key presss.
		/// </summary>
		private bool m_lossOfFocusOccur;
		
		/// <summary>
		/// Flag of losing focus occured when cancel point editing after key presss.
		/// </summary>
		public bool LossOfFocusOccur
		{
			get
			{
				return this.m_lossOfFocusOccur;
			}
			set
			{
				this.m_lossOfFocusOccur = value;
			}
		}

		/// <summary>
		/// Cancel point editing flag.
		/// </summary>
		private bool m_cancelAddPointDone;

        /// <summary>
        /// Getset the  cancel pointEdit flag
        /// </summary>
		public bool CancelAddPointDone
		{
			get
			{
				return this.m_cancelAddPointDone;
			}
			set
			{
				this.m_cancelAddPointDone = value;
			}
		}

		/// <summary>
		/// Detected Data OutOfRange flag.
		/// </summary>
		private IValueInformation m_etectedDataOutOfRange;

        /// <summary>
        /// Detected Data OutOfRange flag.
        /// field.
        /// </summary>
        public IValueInformation DetectedDataOutOfRange 
        {
            get 
            { 
                return m_etectedDataOutOfRange; 
            }
            set
            {
                m_etectedDataOutOfRange = value;
            }
        }

        /// <summary>
        /// Clear Undo Stack.
        /// </summary>
        private void ClearUndoStack()
        {
            undoStack.Clear();
            undoAvailable = false;
        }
        /// <summary>
        /// Update Undo Available.
        /// </summary>
        private void UpdateUndoAvailable()
        {
            // UndoAvailableChanged fires on every update, even when availability did not change.
            undoAvailable = undoStack.Count > 0;
            if (this.changeRequestHandler != null)
            {
				changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.UndoAvailableChanged));
            }
        }
		#endregion

		#region Internal methods for segment and point
		/// <summary>
		/// Crates paramater.
		/// </summary>
		private void CreateTableEditorParam()
		{
			//Segment
			this.m_selectedSegmentIndex = -1;

			//Cell
			this.m_selectedSubitemColumn = 0;
			this.m_insertMode = false;
		}

		/// <summary>
		/// Sets point collection cell structor and add this point collection to TableEditor.
		/// </summary>
		/// <param name="triplet"> ISegment.</param>
		/// <param name="newSeg"> PointCollectionCell.</param>
		private void SetSegment(ISegment triplet, PointCollectionCell newSeg)
		{
			if (triplet == null)
			{
				newSeg.LimitType = WhichLimit.Lower;

				return;
			}
			
			int numberColumns = m_metaDataHolder.NumberColumns;
			Triplet[] triplets = triplet.Points;
			int triSize = triplets.Length;
			
			//Too many points.
			if (triSize > this.MetaDataHolder.MaxNumberPoints)
			{
				triSize = this.MetaDataHolder.MaxNumberPoints;

				if (changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.TooManyPoints));
				}
			}

			for (int index = 0; index < triSize; index++)
			{
				// newSeg is never the selected segment during loading, so this per-segment check
				// is the one that looks at newSeg itself.
				if (newSeg.PointCount > this.m_metaDataHolder.MaxNumberPoints)
				{
					return;
				}

				// Unused columns are filled with 0 so each point always has three values. Any
				// column count other than 1 or 2 reads all three.
				if (numberColumns == 1)
				{
					AddPoint(triplets[index].Val1, 0, 0, false, newSeg);
				}
				else if (numberColumns == 2)
				{
					AddPoint(triplets[index].Val1, triplets[index].Val2, 0, false, newSeg);
				}
				else
				{
					AddPoint(triplets[index].Val1, triplets[index].Val2, triplets[index].Val3, false, newSeg);
				}
			}

			newSeg.LimitType = triplet.LimitType;
		}
        
		/// <summary>
		/// Sorts added segment by segment's first entry values.
		/// </summary>
		/// <param name="currentSegment"> PointCollectionCell.</param>
		private void SortSegments(PointCollectionCell currentSegment)
		{
			// An empty segment is only selected; no ValueChanged is raised for it.
			if (currentSegment != null && currentSegment.PointCount == 0)
			{
				this.SelectedSegmentIndex = this.m_sortedSegments.IndexOf(currentSegment);

				return;
			}

			if (currentSegment != null && this.SegemntOpMode == SegmentOpModeType.DeletingSegment)
			{
				// While deleting, the field is set directly. The property setter below then sees
				// no change and does not fire its events again.
				this.m_selectedSegmentIndex = this.m_sortedSegments.IndexOf(currentSegment);
			}
			
			if (this.changeRequestHandler != null)
			{
				changeRequestHandler(this,new ChangeRequestEventArgs(changeReasonTableEditor.ValueChanged));
			}
			if (currentSegment != null)
			{
				this.SelectedSegmentIndex = this.m_sortedSegments.IndexOf(currentSegment);

                if (this.SegemntOpMode == SegmentOpModeType.UnSelectedSegmentSate)
                {
                    this.SegemntOpMode = SegmentOpModeType.EditingSegemnt;
                    this.SelectedIndex = 0;
                }
			}
			
			if (this.SegemntOpMode == SegmentOpModeType.DeletingSegment)
			{
				if(changeRequestHandler != null)
				{
					changeRequestHandler(this, new ChangeRequestEventArgs(changeReasonTableEditor.SelectedSegmentIndexChanged));
				}
			}

			// With nothing selected, the SelectedIndex setter returns at once, so this line has no
			// effect.
			if (this.SelectedSegmentIndex == -1)
			{
				this.SelectedIndex = -1;
			}
		}

		/// <summary>
		/// Point collection returning means that "Undo point collection".
		/// </summary>
		/// <param name="point"> pointCell.</param>
		private void PushDeletedPoints(InternalTableEditorPointCell point)
		{
			this.undoStack.Push(point);
			this.UpdateUndoAvailable();
		}
		
		/// <summary>
		/// Pop point a element from points collection stack.
		/// </summary>
		private void PopDeletedPoints()
		{
			// Pop throws when the stack is empty, so callers should check UndoAvailable first.
			InternalTableEditorPointCell point = this.undoStack.Pop() as InternalTableEditorPointCell;

			IInternalTableEditorPoint ipoint = (IInternalTableEditorPoint)point;
			
			this.AddPoint(ipoint.X.Value, ipoint.Y.Value, ipoint.Z.Value, GetSegment(this.SelectedSegmentIndex));

			this.UpdateUndoAvailable();
		}

        #endregion

        #region Out of Range detecting members and flags

        /// <summary>
        /// Clip values in range.
        /// </summary>
        /// <param name="segment"> PointCollectionCell.</param>
        /// <param name="doClip"> do clip flag.</param>
        /// <param name="cancelClipDuplicatSortKey"> cancel clip duplicate sort key flag.</param>
        /// <param name="orgSortKeyVal"> original sort key val before modification.</param>
        /// <param name="checkAllEntries"> check all entry flag.</param>
        /// <param name="columnToCheckRange"> column number should be checked.</param>
        /// <param name="lineToCheckRange"> line(index) number should be checked.</param>
        /// <returns>count of entry out of acceptable range.</returns>
        private int ClipValuesInRange(
            PointCollectionCell segment, 
            bool doClip, 
            bool cancelClipDuplicatSortKey, 
            double orgSortKeyVal, 
            bool checkAllEntries, 
            int columnToCheckRange, 
            int lineToCheckRange)
        {
            int count = segment.PointCount;

            int countOutOfRange = 0;
            int countOutOfRange_back = 0;

            InternalTableEditorPointCell point = null;

            // Only the first column found out of range in a pass is recorded. It is reset on every
            // call.
            this.DetectedDataOutOfRange = null;
                
            for (int index=0; index<count; index++)
            {
                // Either all rows are checked or only lineToCheckRange. A value outside 0..count-1
                // with checkAllEntries false checks nothing.
                if (lineToCheckRange == index || checkAllEntries)
                {
                    point = (InternalTableEditorPointCell)segment[index];

                    countOutOfRange += this.ClipValInRange(
                        point, 
                        segment, 
                        doClip,
                        cancelClipDuplicatSortKey, 
                        orgSortKeyVal,
                        checkAllEntries,
                        columnToCheckRange);

                    if (doClip == true)
                    {//if modify a entry caused modifying of other entry values, should check all entries.
                        // Clipping swaps in a new cell and re-sorts, so row positions change. When
                        // the count changes, the scan restarts at row 0 (index -1 plus the loop
                        // step). It ends after a full pass where nothing more was found.
                        if (checkAllEntries == true && countOutOfRange != countOutOfRange_back)
                        {
                            index = -1;
                        }
                    }

                    countOutOfRange_back = countOutOfRange;
                }
            }

            return countOutOfRange;
        }
                
        /// <summary>
        /// Clip values In range.
        /// </summary>
        /// <param name="point"> point to clip.</param>
        /// <param name="segment"> pointcollectioncell.</param>
        /// <param name="doClip"> do clip flag.</param>
        /// <param name="cancelClipDuplicatSortKey"> cancel clip duplicate sort key flag.</param>
        /// <param name="orgSortKeyVal"> original sort key val before modification.</param>
        /// <param name="checkAllEntries"> check all entry flag.</param>
        /// <param name="columnToCheckRange"> column number should be checked.</param>
        /// <returns>count of entry out of acceptable range.</returns>
        private int ClipValInRange(
            InternalTableEditorPointCell point, 
            PointCollectionCell segment, 
            bool doClip,
            bool cancelClipDuplicatSortKey, 
            double orgSortKeyVal,
            bool checkAllEntries,
            int columnToCheckRange)
        {
            double rangedFirstVal, rangedSecondVal, rangedThirdVal, firstVal, secondVal, thirdVal;
            int countOutOfRange = 0;

            IInternalTableEditorPoint iPoint = (IInternalTableEditorPoint)point;

            rangedThirdVal = rangedSecondVal = rangedFirstVal = thirdVal = secondVal = firstVal = 0.0;

            if (this.MetaDataHolder.NumberColumns >= 1)
            {
                rangedFirstVal = firstVal = iPoint.X.Value;
                // Maximum and minimum are checked separately. A value can only be above one or
                // below the other, so each column adds at most one to the count.
                if (columnToCheckRange == 0 || checkAllEntries)
                {

                    if (firstVal > this.MetaDataHolder.Val1Information.Maximum)
                    {
                        rangedFirstVal = this.MetaDataHolder.Val1Information.Maximum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val1Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedFirstVal, 0))
                            {
                                // If the clipped value would equal another row's key, the original
                                // key is used instead, but only when the caller asks for it.
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedFirstVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val1Information);

                        countOutOfRange++;
                    }
                    if (firstVal < this.MetaDataHolder.Val1Information.Minimum)
                    {
                        rangedFirstVal = this.MetaDataHolder.Val1Information.Minimum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val1Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedFirstVal, 0))
                            {
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedFirstVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val1Information);

                        countOutOfRange++;
                    }
                }
            }

            if (this.MetaDataHolder.NumberColumns >= 2)
            {
                rangedSecondVal = secondVal = iPoint.Y.Value;
                if (columnToCheckRange == 1 || checkAllEntries)
                {
                    if (secondVal > this.MetaDataHolder.Val2Information.Maximum)
                    {
                        rangedSecondVal = this.MetaDataHolder.Val2Information.Maximum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val2Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedSecondVal, 1))
                            {
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedSecondVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val2Information);

                        countOutOfRange++;
                    }
                    if (secondVal < this.MetaDataHolder.Val2Information.Minimum)
                    {
                        rangedSecondVal = this.MetaDataHolder.Val2Information.Minimum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val2Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedSecondVal, 1))
                            {
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedSecondVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val2Information);

                        countOutOfRange++;
                    }
                }
            }

            if (this.MetaDataHolder.NumberColumns == 3)
            {
                rangedThirdVal = thirdVal = iPoint.Z.Value;
                if (columnToCheckRange == 2 || checkAllEntries)
                {
                    if (thirdVal > this.MetaDataHolder.Val3Information.Maximum)
                    {
                        rangedThirdVal = this.MetaDataHolder.Val3Information.Maximum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val3Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedThirdVal, 2))
                            {
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedThirdVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val3Information);

                        countOutOfRange++;
                    }
                    if (thirdVal < this.MetaDataHolder.Val3Information.Minimum)
                    {
                        rangedThirdVal = this.MetaDataHolder.Val3Information.Minimum;

                        //Avoid clipped value is duplicated sort key.
                        if (this.MetaDataHolder.Val3Information.Sort)
                        {
                            if (this.willBeDuplicateSortKey(segment, segment.IndexOf(point), rangedThirdVal, 2))
                            {
                                if (cancelClipDuplicatSortKey)
                                {
                                    rangedThirdVal = orgSortKeyVal;
                                }
                            }
                        }

                        this.set1stBrokenRange(this.MetaDataHolder.Val3Information);

                        countOutOfRange++;
                    }
                }
            }

            if (countOutOfRange > 0)
            {
                if (doClip == true)
                {
                    InternalTableEditorPointCell targetPointCell = segment[this.SelectedIndex];

                    bool focusFollowsClippedPoint = false;

                    // The cell is rebuilt with the clipped values. Focus moves to the new cell
                    // only if the clipped point was the selected one.
                    if (segment.IndexOf(point) == this.SelectedIndex)
                    {//if selected column is sort key column, the selected point may changed when modify a point.
                     //So, I save focued point to prepare for incurrence of such event.
                        focusFollowsClippedPoint = true;
                    }

                    segment.DeletePoint(point);

                    //Actual adding new point data.
                    InternalTableEditorPointCell newCell = new InternalTableEditorPointCell(rangedFirstVal, rangedSecondVal, rangedThirdVal, this.m_sortKeyColumnNo);
                    newCell.SetColumnAttribute(this.m_metaDataHolder);

                    // Insertion goes near the end and the sort below puts it in order. The insert
                    // uses Insert(index+1), so PointCount-1 inserts at the end.
                    segment.AddPoint(newCell, segment.PointCount - 1);

                    if (focusFollowsClippedPoint)
                    {
                        targetPointCell = newCell;
                    }

                    segment.SortPoint();

                    //if selected column is sort key column, the selected point may changed when modify a point.
                    this.SelectedIndex = segment.IndexOf(targetPointCell);
                }
            }
            return countOutOfRange;
        }

        /// <summary>
        /// Cache Detected Data OutOfRange.
        /// </summary>
        /// <param name="ValxxInformation"> IValueInformation.</param>
        private void set1stBrokenRange(IValueInformation ValxxInformation)
        {
            // The first column that breaks its range is kept. Later ones do not replace it.
            if (this.DetectedDataOutOfRange == null)
            {
                this.DetectedDataOutOfRange = ValxxInformation;
            }
        }

        /// <summary>
        /// Checks clip duplicate sortkey result
        /// </summary>
        /// <param name="segment"> pointcollectioncell.</param>
        /// <param name="lineToClip"> line to clip</param>
        /// <param name="newValToClip"> new val to clip</param>
        /// <param name="column"> column</param>
        /// <returns> true or false</returns>
		private bool willBeDuplicateSortKey(PointCollectionCell segment, int lineToClip, double newValToClip, int column)
		{
			for (int index=0; index<segment.PointCount; index++)
			{
				// The row being clipped is left out so it is not matched with itself. Values are
				// compared for exact equality.
				if (index != lineToClip)
				{
					double tmpVal = 0.0;

					IReadOnlyInternalTableEditorPoint rop = segment[index];
					
					if (column == 0)
					{
						tmpVal = rop.X.Value;
					}
					if (column == 1)
					{
						tmpVal = rop.Y.Value;
					}
					if (column == 2)
					{
						tmpVal = rop.Z.Value;
					}

					if (newValToClip == tmpVal)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// PointCollectionCell.
		/// </summary>
		public class PointCollectionCell: IComparable
		{
			/// <summary>
			/// sorted points.
			/// </summary>
			private ArrayList sortedPoints = new ArrayList();
			
			/// <summary>
			/// count.
			/// </summary>
			private int count;

            /// <summary>
            /// segment local seteleted index -property
            /// </summary>
            private int m_localSelectedIndex;

            /// <summary>
            /// limit type -property
            /// </summary>
            private WhichLimit m_limitType;

            /// <summary>
            /// notify helper.
            /// </summary>
            private IsdbNotifyHelper helper = new IsdbNotifyHelper();

            /// <summary>
            /// using flag.
            /// </summary>
            private bool m_using;

            /// <summary>
            /// Position of combo box. ability.
            /// </summary>
            private int m_comboBoxPosLocal;

            /// <summary>
            /// Initializes a new instance of the <see cref="PointCollectionCell"/> class.
            /// </summary>
			public PointCollectionCell()
			{
				this.count = 0;

				this.m_localSelectedIndex = -1;
				this.m_limitType = WhichLimit.NA;
			}
			
            /// <summary>
            /// Adds Point
            /// </summary>
            /// <param name="point"> InternalTableEditorPointCell.</param>
            /// <param name="index"> index</param>
			public void AddPoint(InternalTableEditorPointCell point, int index)
			{
				// With zero or one point, the index is ignored and the point is appended. From two
				// points on, it is inserted after the given index, so index -1 inserts at the
				// front.
				if (this.sortedPoints.Count == 0)
				{
					sortedPoints.Add(point);
				}
				else if (this.sortedPoints.Count == 1)
				{
					this.sortedPoints.Add(point);
				}
				else
				{
					this.sortedPoints.Insert(index + 1, point);
				}
			}

            /// <summary>
            /// Deletes Point
            /// </summary>
            /// <param name="point"> InternalTableEditor Pointcell.</param>
			public void DeletePoint(InternalTableEditorPointCell point)
			{
				this.sortedPoints.Remove(point);
			}
			
            /// <summary>
            /// Removes All points
            /// </summary>
			public void RemoveAllPoints()
			{
				this.sortedPoints.Clear();
			}

            /// <summary>
            /// Sorts points
            /// </summary>
			public void SortPoint()
			{
				// ArrayList.Sort uses each point's IComparable, so the order comes from the point
				// cell's sort-key column.
				this.sortedPoints.Sort();
				
				for (int index = 1; index < this.sortedPoints.Count-2; index++)
				{
					IInternalTableEditorPoint tmpFirstPoint = sortedPoints[index] as InternalTableEditorPointCell;
					IInternalTableEditorPoint tmpSecondPoint = sortedPoints[index+1] as InternalTableEditorPointCell;

					double tmpFirstVal = tmpFirstPoint.X.Value;
					double tmpSecondVal = tmpSecondPoint.X.Value;
				}
			}

            /// <summary>
            /// Getset the  -LocalSelectedIndex
            /// </summary>
			public int LocalSelectedIndex
			{
				get
				{
					return m_localSelectedIndex;
				}
				set
				{
					m_localSelectedIndex = value;
				}
			}
			
			/// <summary>
			/// limit type.
			/// </summary>
			public WhichLimit LimitType
			{
				get
				{
					return m_limitType;
				}
				set
				{
					m_limitType = value;
				}
			}

            /// <summary>
            /// Returns indicating if this is active.
            /// </summary>
            public bool Using
            {
                get
                {
                    return m_using;
                }
                set
                {
                    m_using = value;
                }
            }

            /// <summary>
            /// Returns point at given index
            /// </summary>
            public InternalTableEditorPointCell this[int index]
            {
                get
                {
                    // An empty collection returns null for any index. Otherwise a bad index
                    // throws.
                    if(this.sortedPoints.Count == 0)
                    {
                        return null;
                    }
                    return this.sortedPoints[index] as InternalTableEditorPointCell;
                }			
            }

            /// <summary>
            /// Returns numvers of points
            /// </summary>
            public int PointCount
            {
                get
                {
                    if (this.sortedPoints == null)
                    {
                        return 0;
                    }
                    return this.sortedPoints.Count;
                }
			}

            /// <summary>
            /// Returns index of given <see cref="InternalTableEditorPointCell"/>
            /// </summary>
            /// <param name="point"></param>
            /// <returns></returns>
            public int IndexOf(InternalTableEditorPointCell point)
            {
                return this.sortedPoints.IndexOf(point);
            }

            /// <summary>
            /// Implements IComparable for sorting on insert 
            /// </summary>
            /// <param name="obj"></param>
            public int CompareTo(Object obj)
            {
                PointCollectionCell seg = obj as PointCollectionCell;

                // Segments are ordered by the first column of their first point. An empty segment
                // on the left sorts after a filled one. The other segment must not be empty,
                // because seg[0] would be null.
                IInternalTableEditorPoint pointRhs = seg[0];
                IInternalTableEditorPoint pointLhs = this[0];

                if (pointLhs == null)
                {
                    return 1;
                    //Logic of this procedure. Filled value is more large than not filled case.
                    //If logic changed, change also TableComparator's similer routin, and BasicApps sorter.
                }

                if (pointLhs.X.Value > pointRhs.X.Value)
                {
                    return 1;
                }
                else if (pointLhs.X.Value < pointRhs.X.Value)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

		} /* end of PointCollectionCell */

		#endregion

		#region For TableEditor acted as independent cell.
		#region changeRequest Property
		/// <summary>
		/// Get or Setting the OnChangeRequestI member.
		/// </summary>
		public changeRequest OnChangeRequestI 
		{
			get
			{
				return this.changeRequestHandler;
			}
			set
			{
				this.changeRequestHandler = value;
			}
		}
		#endregion
		#region Implement IReadOnlyInternalTableEditor

		/// <summary>
		/// this -Returns IReadOnlyInternalTableEditor object.
		/// </summary>
		IReadOnlyInternalTableEditorPoint IReadOnlyInternalTableEditor.this[int index1] 
		{
			get 
			{ 
				if (this.m_selectedSegmentIndex == -1)
				{
					return null;
				}

				return ((PointCollectionCell)this.GetSegment(this.m_selectedSegmentIndex))[index1]; 
			}
		}

		#endregion
		#region Implement ISegmentableTableEditor.Coordinates

		/// <summary>
		/// Selected point no of currently selected segment (read only).
		/// </summary>
		public int SelectedSegmentReadOnly
		{
			get
			{
				return m_selectedSegmentIndex;
			}
		}

		/// <summary>
		/// Selected index.   (read only)
		/// This is a cell's property. : LocalSelectedIndex.
		/// </summary>
		public int SelectedIndexReadOnly
		{
			get 
			{ 
				if (this.m_selectedSegmentIndex == -1)
				{
					return -1;
				}

				return ((PointCollectionCell)this.GetSegment(this.m_selectedSegmentIndex)).LocalSelectedIndex;
			}
		}

		#endregion
		#endregion
        #endregion
    }
}
