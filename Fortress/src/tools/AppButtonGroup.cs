/*
 * Makes a list of menu items behave like radio buttons: clicking an item in the group checks it,
 * unchecks the rest and records its position. Adding an item hooks its Click event to
 * ButtonSelected, and removing it unhooks the event. checkNextItem and checkPreviousItem have
 * event-handler signatures and move the selection with wrap-around through the same method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Fortress.tools
{
    /// <summary>
    /// A group of menu items of which only
    /// the selected one is checked.
    /// </summary>
    public class AppButtonGroup
    {
        private System.Collections.ArrayList mxItemList;
        /// <summary>
        /// This is the position of the checked item in mxItemList, or -1 while nothing is selected.
        /// </summary>
        private int miIndex = -1;

        public AppButtonGroup(int iCount)
        {
            mxItemList = new ArrayList(iCount);
        }

        public void add(ToolStripMenuItem xItem)
        {
            if (xItem != null)
            {
                mxItemList.Add(xItem);
                xItem.Click += this.ButtonSelected;
            }
            return;                
        }

        public void addAt(ToolStripMenuItem xItem,int iIndex)
        {
            if ((xItem != null)&&(iIndex>=0))
            {
                // A negative iIndex is ignored by the check above, and ArrayList.Insert throws
                // when iIndex is greater than the current count.
                mxItemList.Insert(iIndex,xItem);
                xItem.Click += this.ButtonSelected;
            }
            return;
        }

        public void checkNextItem(object sender,EventArgs e)
        {
            int iTotalItems = mxItemList.Count;
            int iCheck = miIndex;
            iCheck++;
            // The index wraps past the end. With 3 items and miIndex 2 the next index is 0, and
            // with miIndex -1 it starts at 0.
            if (iCheck >= iTotalItems)
            {
                iCheck = 0;
            }
            ToolStripMenuItem xButton
                                = (ToolStripMenuItem) mxItemList[iCheck];
            if (xButton != null)
            {
                ButtonSelected(xButton,null);
            }
            return;
        }

        public void checkPreviousItem(object sender,EventArgs e)
        {
            int iCheck = miIndex;
            iCheck--;
            // The index wraps before the start. With 3 items and miIndex 0 or -1, the previous
            // index is 2.
            if (iCheck < 0)
            {
                iCheck = mxItemList.Count - 1;
            }
            ToolStripMenuItem xButton
                                = (ToolStripMenuItem) mxItemList[iCheck];
            if (xButton != null)
            {
                ButtonSelected(xButton,null);
            }
            return;
        }

        public bool contains(ToolStripMenuItem xItem)
        {
            bool hbFlag = false;
            if (xItem != null)
            {
                hbFlag = mxItemList.Contains(xItem);
            }
            return hbFlag;
        }

        public void remove(ToolStripMenuItem xItem)
        {
            if (xItem != null)
            {
                // Unhooking the handler stops a removed item from changing the group's checks.
                // The selected item is found again, as items after the removed one move up.
                object xSelected = (miIndex >= 0) ? mxItemList[miIndex] : null;
                mxItemList.Remove(xItem);
                // If the removed item was the selected one, IndexOf returns -1 and the group has
                // no selection. For example, with items A, B, C and C selected at 2, removing A
                // leaves C at 1.
                miIndex = mxItemList.IndexOf(xSelected);
                xItem.Click -= this.ButtonSelected;
            }
            return;
        }

        public int SelectedIndex()
        {
            return miIndex;
        }

        public void ButtonSelected(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem xItem in mxItemList)
            {
                // A sender that is not in the list unchecks every item and leaves miIndex
                // unchanged.
                if (xItem.Equals((ToolStripMenuItem) sender))
                {
                    xItem.Checked = true;
                    miIndex = mxItemList.IndexOf(xItem);
                }
                else
                {
                    xItem.Checked = false;
                }
            }
        }
    }
}
