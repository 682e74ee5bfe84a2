/*
 * Builds the floor control's right-click menu for whatever is selected and handles the floor-wide
 * commands that menu offers. cm_Popup empties the strip and picks a builder by the selected
 * object's type. Nearly every builder first calls CreateDefaultMenus, which puts Edit at index 0
 * and Delete at index 1 and then, in its finally block, appends the common floor items and a
 * separator. Builders then append items or rewrite the first ones by index, so they depend on that
 * fixed order. Each item carries a string value that OnMenuItemClick or AddObjects switches on,
 * and most methods log and swallow their own exceptions.
 */
namespace ZenveTo.FloorPlanner
{
	using ZenveTo.Controls;
	using ZenveTo.FloorPlanner.DataUtil;
	using ZenveTo.FloorPlanner.ObjectClasses;
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class FloorControl
	{
		/// <summary>
		/// Empties the drop-down and disposes each item. Walking from the last index down keeps the
		/// indexes still to visit valid as items are removed. Each item is taken out of the
		/// collection before it is hidden and disposed, and its own try block lets one failing item
		/// be logged without stopping the rest.
		/// </summary>
		private void ClearContextMenu()
		{
			try
			{
				for (var i = ContextDropdownStrip.DropDownItems.Count - 1; i >= 0; i--)
				{
					try
					{
						var item = ContextDropdownStrip.DropDownItems[i];
						ContextDropdownStrip.DropDownItems.RemoveAt(i);
						item.Visible = false;
						item.Dispose();
					}
					catch (Exception ex)
					{
						ex.LogThis();
					}
				}
				// Drops whatever the loop did not remove.
				ContextDropdownStrip.DropDownItems.Clear();
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Starts every object menu with Edit at index 0 and Delete at index 1, both bound to
		/// OnMenuItemClick and carrying the object. The common items are added in the finally
		/// block, so they follow even when building Edit and Delete fails.
		/// </summary>
		private void CreateDefaultMenus(FloorObject floorObject)
		{
			try
			{
				ClearContextMenu();
				// The caption noun is the object's trimmed text unless the type is listed below.
				// Room, Text, Line, Stairway and Image use the lowercased type name, so a room
				// gives "Edit room". Equipment uses its equipment type, and all other types keep
				// the text.
				var type = floorObject.Text.Trim();
				switch (floorObject.ObjectType)
				{
					case FloorObjectType.Room:
					case FloorObjectType.Text:
					case FloorObjectType.Line:
					case FloorObjectType.Stairway:
					case FloorObjectType.Image:
						type = floorObject.ObjectType.ToString().ToLower();
						break;

					case FloorObjectType.Equipment:
						type = ((Equipment)floorObject).EquipmentType.ToString();
						break;
				}
				var edit = "Edit " + type;
				var delete = "Delete " + type;
				// Trim drops the trailing space when the noun is empty, so the caption becomes
				// just "Edit" or "Delete".
				var item = new BFMenuItem<string, FloorObject>(edit.Trim(), CON_MNU_EDIT, floorObject);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				item = new BFMenuItem<string, FloorObject>(delete.Trim(), CON_MNU_DELETE, floorObject);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
			finally
			{
				CreateCommonMenus();
			}
		}

		/// <summary>
		/// Builds an item for an object with a caller-given handler, without adding it to the
		/// strip. AddFloorMenuItem appends such an item at the end of the strip.
		/// </summary>
		public BFMenuItem<string, FloorObject> GetFloorMenuItem(string caption, string type, FloorObject fobject, EventHandler eventHandler)
		{
			var menuItem = new BFMenuItem<string, FloorObject>(caption, type, fobject);
			menuItem.Click += eventHandler;
			return menuItem;
		}

		public void AddFloorMenuItem(string caption, string type, FloorObject fobject, EventHandler eventHandler)
		{
			var mnuItem = GetFloorMenuItem(caption, type, fobject, eventHandler);
			ContextDropdownStrip.DropDownItems.Add(mnuItem);
		}

		public void AddSeperator()
		{
			var seperator = new ToolStripSeparator();
			ContextDropdownStrip.DropDownItems.Add(seperator);
		}

		private void CreateRemovedWallMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateStairwayMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				BFMenuItem<string, FloorObject> item = null;
				item = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateEquipmentMenus(FloorObject floorObject)
		{
			try
			{
				// Only an active equipment that is not stopped gets a menu: Edit, Delete, the
				// common items, then Deactivate. Otherwise the strip is left empty, without the
				// common items either.
				if (floorObject.Active && !((Equipment)floorObject).Stopped)
				{
					CreateDefaultMenus(floorObject);
					var item = new BFMenuItem<string, FloorObject>("Deactivate", CON_MNU_STOP, floorObject);
					item.Click += OnMenuItemClick;
					ContextDropdownStrip.DropDownItems.Add(item);
				}
				else
					ClearContextMenu();
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateRoomMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				var item = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateDoorMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				BFMenuItem<string, FloorObject> item = null;
				var door = (Door)obj;
				// Only doors and windows get the three rotation items, added after the common
				// ones. Other door types keep the default menu.
				switch (door.Type)
				{
					case DoorAndWindowTypes.Door:
					case DoorAndWindowTypes.Window:
						item = new BFMenuItem<string, FloorObject>("Rotate 90º", CON_MNU_ROTATE90, obj);
						item.Click += OnMenuItemClick;
						ContextDropdownStrip.DropDownItems.Add(item);

						item = new BFMenuItem<string, FloorObject>("Rotate 180º", CON_MNU_ROTATE180, obj);
						item.Click += OnMenuItemClick;
						ContextDropdownStrip.DropDownItems.Add(item);

						item = new BFMenuItem<string, FloorObject>("Rotate 270º", CON_MNU_ROTATE270, obj);
						item.Click += OnMenuItemClick;
						ContextDropdownStrip.DropDownItems.Add(item);
						break;
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateTextMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				var item = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateImageMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				// Index 0 holds Edit from CreateDefaultMenus. It is removed and disposed, so an
				// image offers Delete as its first item.
				var toolStripItem = ContextDropdownStrip.DropDownItems[0];
				ContextDropdownStrip.DropDownItems.RemoveAt(0);
				toolStripItem.Visible = false;
				toolStripItem.Dispose();
				var item = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateLineMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				// The Edit item at index 0 is reused: its caption becomes a show/remove pointer
				// toggle and its value becomes CON_MNU_POINTER. OnMenuItemClick, still bound to
				// the item, therefore handles the pointer instead of editing.
				var mnuItem = (BFMenuItem<string, FloorObject>)ContextDropdownStrip.DropDownItems[0];
				var line = (BFLine)obj;
				if (line.ShowPointer)
					mnuItem.Text = "Remove pointer";
				else
					mnuItem.Text = "Show pointer";
				mnuItem.Value = CON_MNU_POINTER;
				mnuItem = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				mnuItem.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(mnuItem);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateOffsetMenus(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreateIrregularShapeMenu(FloorObject obj)
		{
			try
			{
				CreateDefaultMenus(obj);
				var shape = (IrregularShape)obj;
				// After the default and common items come Show Angles (checked when the object
				// displays angles), Copy, Send to back, Lock or Unlock by the current lock state,
				// and Straight all walls.
				var item = new BFMenuItem<string, FloorObject>("Show Angles", CON_MNU_SHOWANGLES, obj);
				item.Click += OnMenuItemClick;
				item.Checked = obj.DisplayAngles;
				ContextDropdownStrip.DropDownItems.Add(item);
				item = new BFMenuItem<string, FloorObject>("Copy", CON_MNU_COPY, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				item = new BFMenuItem<string, FloorObject>("Send to back", CON_MNU_SEND_TO_BACK, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				if (obj.Locked)
				{
					item = new BFMenuItem<string, FloorObject>("Unlock", CON_MNU_UNLOCK, obj);
					item.Click += OnMenuItemClick;
					ContextDropdownStrip.DropDownItems.Add(item);
				}
				else
				{
					item = new BFMenuItem<string, FloorObject>("Lock", CON_MNU_LOCK, obj);
					item.Click += OnMenuItemClick;
					ContextDropdownStrip.DropDownItems.Add(item);
				}
				item = new BFMenuItem<string, FloorObject>("Straight all walls", CON_STRAIGHT_ALL_WALLS, obj);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				// With a wall selected, the first two items become wall commands. Edit becomes
				// Edit Wall. Delete becomes Delete Wall on an open shape but is removed on a
				// closed one, which shifts every later index down by one.
				if (shape.SelectedWall != null)
				{
					ContextDropdownStrip.DropDownItems[0].Text = "Edit Wall";
					if (!shape.Closed)
						ContextDropdownStrip.DropDownItems[1].Text = "Delete Wall";
					else
					{
						var selItem = ContextDropdownStrip.DropDownItems[1];
						ContextDropdownStrip.DropDownItems.RemoveAt(1);
						selItem.Visible = false;
						selItem.Dispose();
					}
					// Taken before the two straighten items are added, so count and count + 1
					// address exactly those two, whatever was removed above.
					var count = ContextDropdownStrip.DropDownItems.Count;
					item = new BFMenuItem<string, FloorObject>("Straight from left", CON_STRAIGHT_LINE_LEFT, obj);
					item.Click += OnMenuItemClick;
					ContextDropdownStrip.DropDownItems.Add(item);
					item = new BFMenuItem<string, FloorObject>("Straight from right", CON_STRAIGHT_LINE_RIGHT, obj);
					item.Click += OnMenuItemClick;
					ContextDropdownStrip.DropDownItems.Add(item);
					// A horizontal wall renames the two items to top and bottom. Their values stay
					// CON_STRAIGHT_LINE_LEFT and CON_STRAIGHT_LINE_RIGHT, so the handler sees the
					// same commands.
					switch (shape.SelectedWall.Direction)
					{
						case Direction.Horizontal:
							ContextDropdownStrip.DropDownItems[count].Text = "Straight from top";
							ContextDropdownStrip.DropDownItems[count + 1].Text = "Straight from bottom";
							break;
					}
					if (shape.Closed)
					{
						// Only a closed shape gets Split.
						item = new BFMenuItem<string, FloorObject>("Split", CON_MNU_SPLITWALL, obj);
						item.Click += OnMenuItemClick;
						ContextDropdownStrip.DropDownItems.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void CreatePartitionWallMenus(FloorObject floorObject)
		{
			try
			{
				CreateDefaultMenus(floorObject);
				// Uses the same scheme as the shape wall menu: count marks where the two
				// straighten items land. The direction is read from the object's first wall.
				var count = ContextDropdownStrip.DropDownItems.Count;
				var item = new BFMenuItem<string, FloorObject>("Straight from left", CON_STRAIGHT_LINE_LEFT, floorObject);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				item = new BFMenuItem<string, FloorObject>("Straight from right", CON_STRAIGHT_LINE_RIGHT, floorObject);
				item.Click += OnMenuItemClick;
				ContextDropdownStrip.DropDownItems.Add(item);
				switch (floorObject.Walls[0].Direction)
				{
					case Direction.Horizontal:
						ContextDropdownStrip.DropDownItems[count].Text = "Straight from top";
						ContextDropdownStrip.DropDownItems[count + 1].Text = "Straight from bottom";
						break;
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Rebuilds and shows the menu each time it pops up. When menus are shown and no paste is
		/// pending, the selected object's type picks the builder, or the floor menu is built when
		/// nothing is selected. The drop-down then opens at the mouse, and OnMenuPopUp gets the
		/// object, or null for the floor.
		/// </summary>
		internal void cm_Popup(object sender, EventArgs e)
		{
			try
			{
				FloorObject selObject = null;
				ClearContextMenu();
				if (this.ShowMenus && !FloorPlanManager.IsInPasteMode)
				{
					// Starts with null event data for the floor case and is replaced when an
					// object is selected.
					var floorObject = new FloorPlannerEventArgs<FloorObject>(null);
					if (FloorPlanManager.SelectedObject != null)
					{
						selObject = FloorPlanManager.SelectedObject;
						floorObject = new FloorPlannerEventArgs<FloorObject>(selObject);
						switch (selObject.ObjectType)
						{
							case FloorObjectType.Door:
								CreateDoorMenus(selObject);
								break;

							case FloorObjectType.Line:
								CreateLineMenus(selObject);
								break;

							case FloorObjectType.Text:
								CreateTextMenus(selObject);
								break;

							case FloorObjectType.Image:
								CreateImageMenus(selObject);
								break;

							case FloorObjectType.Room:
								CreateRoomMenus(selObject);
								break;

							case FloorObjectType.Stairway:
								CreateStairwayMenus(selObject);
								break;

							case FloorObjectType.RemoveWall:
								CreateRemovedWallMenus(selObject);
								break;

							case FloorObjectType.IrregularShape:
								CreateIrregularShapeMenu(selObject);
								break;

							case FloorObjectType.Equipment:
								CreateEquipmentMenus(selObject);
								break;

							case FloorObjectType.PartitionWall:
								CreatePartitionWallMenus(selObject);
								break;
						}
					}
					else
						CreateFloorMenus();
					ContextDropdownStrip.DropDown.Show(Control.MousePosition);
					if (OnMenuPopUp != null)
					{
						if (selObject != null)
						{
							switch (selObject.ObjectType)
							{
								case FloorObjectType.IrregularShape:
									// For an irregular shape with a selected wall the method
									// returns here, after the menu is already shown, so
									// OnMenuPopUp is not raised.
									if (((IrregularShape)selObject).SelectedWall != null)
										return;
									break;
							}
						}
						OnMenuPopUp(this, floorObject);
					}
				}
				else if (this.SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedIrregularShape)
				{
					// When menus are off or a paste is pending, the irregular-shape tool still
					// builds the wall menu for the current shape if it has a selected wall. This
					// branch does not call Show.
					if (FloorPlanManager.SelectedObject != null)
					{
						var irregularShape = CurrentIrregularShape;
						if (irregularShape != null)
						{
							if (irregularShape.SelectedWall != null)
								CreateIrregularShapeMenu(irregularShape);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Appends the items offered on every menu: Add Watersource (handled by AddObjects as
		/// CON_WATERSOURCE), Copy All, Paste, Delete All, and a closing separator. Paste appears
		/// only when a floor is current and objects have been copied. These items carry no floor
		/// object.
		/// </summary>
		private void CreateCommonMenus()
		{
			try
			{
				BFMenuItem<string, object> menuItem = null;
				menuItem = new BFMenuItem<string, object>("Add Watersource", CON_WATERSOURCE);
				ContextDropdownStrip.DropDownItems.Add(menuItem);
				menuItem.Click += AddObjects;
				menuItem = new BFMenuItem<string, object>("Copy All", CON_FLOOR);
				ContextDropdownStrip.DropDownItems.Add(menuItem);
				menuItem.Click += CopyAllObjects;
				if (!string.IsNullOrEmpty(FloorPlanManager.CurrentFloorId) && FloorPlannerCommonUtil.CopiedObjects.Count > 0)
				{
					menuItem = new BFMenuItem<string, object>("Paste", CON_FLOOR);
					ContextDropdownStrip.DropDownItems.Add(menuItem);
					menuItem.Click += Paste;
				}
				menuItem = new BFMenuItem<string, object>("Delete All", CON_FLOOR);
				ContextDropdownStrip.DropDownItems.Add(menuItem);
				menuItem.Click += DeleteAllObjects;
				AddSeperator();
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Builds the menu for an empty selection: the common items, then Lock and Unlock for all
		/// objects when the floor has any.
		/// </summary>
		private void CreateFloorMenus()
		{
			try
			{
				ClearContextMenu();
				CreateCommonMenus();
				BFMenuItem<string, object> menuItem = null;
				if (this.FloorObjects.Count > 0)
				{
					menuItem = new BFMenuItem<string, object>("Lock", CON_MNU_LOCK);
					ContextDropdownStrip.DropDownItems.Add(menuItem);
					menuItem.Click += LockAll;
					menuItem = new BFMenuItem<string, object>("Unlock", CON_MNU_UNLOCK);
					ContextDropdownStrip.DropDownItems.Add(menuItem);
					menuItem.Click += UnLockAll;
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		public EventHandler OnPsychrometricEvent { get; set; }

		public EventHandler OnMoistureMappingEvent { get; set; }

		/// <summary>
		/// Adds ten child items under an equipment entry, captioned "1 name" to "10 name". Each
		/// carries the parent's value, which AddObjects switches on, and its number in Tag, which
		/// AddObjects reads as how many to place. For example, choosing "3 …" under a parent of
		/// value D places three yellow labels.
		/// </summary>
		private void CreateEquipment_ChildMenus(BFMenuItem<string, object> parentMenuItem, string parentName)
		{
			try
			{
				var iEquipment = (parentMenuItem.Value).ToString();
				BFMenuItem<string, object> menuItem = null;
				for (var i = 1; i <= 10; i++)
				{
					menuItem = new BFMenuItem<string, object>(i.ToString() + " " + parentName, iEquipment);
					parentMenuItem.DropDownItems.Add(menuItem);
					menuItem.Tag = i;
					menuItem.Click += AddObjects;
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Passes p to the dummy object's SelectAllAndDrag under a wait cursor. DummyObject must be
		/// set before the call. The finally block clears it, restores the cursor, hides the
		/// controls and repaints even when the drag throws, so each dummy serves a single call.
		/// </summary>
		private void MakeRoom(Point p)
		{
			try
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				FloorPlanManager.DummyObject.SelectAllAndDrag(p);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = Cursors.Default;
				FloorPlanManager.DummyObject = null;
				HideAllControls();
				Refresh();
			}
		}

		internal void MakeRoomFromLeft(object o, EventArgs e)
		{
			try
			{
				var p = new Point(CON_SPACE, 0);
				MakeRoom(p);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		internal void MakeRoomFromTop(object o, EventArgs e)
		{
			try
			{
				var p = new Point(0, CON_SPACE);
				MakeRoom(p);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Room on the right or bottom comes from growing the control by CON_SPACE, without going
		/// through MakeRoom. Left and top pass an offset to MakeRoom instead.
		/// </summary>
		internal void MakeRoomFromRight(object o, EventArgs e)
		{
			try
			{
				this.Width = this.Width + CON_SPACE;
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		internal void MakeRoomFromBottom(object o, EventArgs e)
		{
			try
			{
				this.Height = this.Height + CON_SPACE;
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void MakeRoomFromBoth(object o, EventArgs e)
		{
			try
			{
				var p = new Point(CON_SPACE, CON_SPACE);
				MakeRoom(p);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void LockAll(object s, EventArgs e)
		{
			try
			{
				Lock(true);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Shared by LockAll and UnLockAll. It hides the controls, passes the state to
		/// FloorPlanManager.Lock, and repaints in the finally block even on failure.
		/// </summary>
		internal void Lock(bool value)
		{
			try
			{
				HideAllControls();
				FloorPlanManager.Lock(value);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
			finally
			{
				Refresh();
			}
		}

		private void UnLockAll(object s, EventArgs e)
		{
			try
			{
				Lock(false);
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		private void AddObjects(object sender, EventArgs e)
		{
			try

			{
				// Converts the screen mouse position at the click to this control's coordinates,
				// so new objects land under the pointer.
				var location = PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));
				var menuItem = (BFMenuItem<string, object>)sender;
				// Dispatches on the item's value: the watersource adds an image, and A, D and S
				// add labels of that letter in SandyBrown, Yellow or Brown, as many as the item's
				// Tag. A null Tag converts to 0 and adds no labels. Any other value adds nothing,
				// but the control is still refreshed.
				switch (menuItem.Value)
				{
					case CON_WATERSOURCE:
						AddImage(location);
						break;

					case "A":
						AddEquipment(location, menuItem.Value, Convert.ToInt32(menuItem.Tag), Color.SandyBrown);
						break;

					case "D":
						AddEquipment(location, menuItem.Value, Convert.ToInt32(menuItem.Tag), Color.Yellow);
						break;

					case "S":
						AddEquipment(location, menuItem.Value, Convert.ToInt32(menuItem.Tag), Color.Brown);
						break;
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
			finally
			{
				Refresh();
			}
		}

		/// <summary>
		/// Places count labels in a row, each 50 units right of the last at the same height.
		/// Starting from x 100, a count of 3 gives labels at 100, 150 and 200, and a count of zero
		/// or less adds none. Each label is built at the current zoom, then passed to AddText and
		/// then Creating.
		/// </summary>
		private void AddEquipment(Point p, string equipmentName, int count, Color backColor)
		{
			try
			{
				BFText fText = null;
				for (var i = 0; i < count; i++)
				{
					var x = p.X + (i * 50);
					fText = new BFText(x, p.Y, equipmentName, ZoomFactor);
					fText.BackgroundColor = backColor;
					AddText(fText, false);
					Creating(fText, true);
				}
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}

		/// <summary>
		/// Leaves the menu empty.
		/// </summary>
		private void CreateDummObjectMenus()
		{
			try
			{
				ClearContextMenu();
			}
			catch (Exception ex)
			{
				ex.LogThis();
			}
		}
	}
}
