/*
 * Shows a list of text lines in a fixed set of display rows, with an optional header display and
 * optional previous/next pager buttons. The constructor lays out child controls on consecutive ids
 * starting at the list's own id. Link forwards logging and exception handlers to every child and
 * routes button presses to onPrevious and onNext. createUI builds the markup for the group.
 * setLines stores a copy of the lines, and refreshUI copies them into the rows, showing rows that
 * have a line and hiding the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLNOTEC.SDK.Extension
{
    public partial class CPLLCSDKExtensionUITextList: CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// Upper bound on the number of rows. Any requested count is clamped into 1..cMaximum.
        /// </summary>
        public const int cMaximum = 50;
        /// <summary>
        /// Offset of the first row's id from the list id. The slots before it hold the header (id)
        /// and the two pager buttons (id+1, id+2).
        /// </summary>
        public const int cFirstRow = 3;

        public List<CPLLCSDKExtensionUITextDisplay> Rows { get; private set; } = new List<CPLLCSDKExtensionUITextDisplay>();
        public CPLLCSDKExtensionUITextDisplay Header { get; private set; }
        public CPLLCSDKExtensionUIButton Previous { get; private set; }
        public CPLLCSDKExtensionUIButton Next { get; private set; }
        public List<string> Lines { get; private set; } = new List<string>();
        public int Maximum { get; private set; }
        public bool hasHeader { get; private set; }
        public bool hasPager { get; private set; }


        public Action onPrevious;
        public Action onNext;


        /// <summary>
        /// Count of consecutive ids a list occupies, with the three leading slots reserved even
        /// when there is no header or pager. For example, 30 gives 33, 0 is clamped to 1 and gives
        /// 4, and 80 is clamped to 50 and gives 53.
        /// </summary>
        public static int totalIDs(int number) => cFirstRow + Math.Max(1, Math.Min(number, cMaximum));
        public CPLLCSDKExtensionUITextList(ICPLLCOwner owner, string type, int id, int number = 30, bool hasHeader = false, bool hasPager = false)
        {
            assert(owner);
            assert(owner?.Settings);
            assert(type);
            assert(id);
            // Clamps the row count into 1..50, so Rows is never empty and Maximum always equals
            // Number.
            Number = Math.Max(1, Math.Min(number, cMaximum));
            Prefix = "mtl";
            this.Maximum = Number;
            this.hasHeader = hasHeader;
            this.hasPager = hasPager;
            hasEnable = false;
            if (hasHeader)
            {
                // The header shares the list's own id.
                this.Header = new CPLLCSDKExtensionUITextDisplay(owner, type, id, cFirstRow - 2);
            }

            if (hasPager)
            {
                // The pager buttons take the two ids right after the header slot, matching the
                // cFirstRow offset.
                this.Previous = button(owner, type + "Previous" , id + 1, "chevron-left");
                this.Next = button(owner, type + "Next", id + 2, "chevron-right");
            }
            for (int i = 0; i < Maximum; ++i)
            {
                // Row i gets the type with its 1-based index appended, and the id id+3+i. With id
                // 100 and 30 rows, the ids run from 103 to 132.
                Rows.Add(new CPLLCSDKExtensionUITextDisplay(owner, $"{type}{i + 1}", id + cFirstRow + i));
            }
        }
        static CPLLCSDKExtensionUIButton button(ICPLLCOwner owner, string type, int id, string icon)
        {
            // Builds an active, action-enabled icon button. Sequence and event handling are turned
            // off below.
            CPLLCSDKExtensionUIButton button = new CPLLCSDKExtensionUIButton(owner, type, id, new CPLLCSDKUIXButton() { icon = icon, hasAction = true, active = true, noAttributes = true});
            button.hasSequence = false;
            button.hasEvent = false;
            return button;
        }
        public override void Dispose()
        {
            onConsole?.Invoke($"{Id} '{getType()}' Dispose");
            Header?.Dispose();
            Previous?.Dispose();
            Next?.Dispose();
            foreach (var row in Rows)
            {
                row.Dispose();
            }
        }
        public override void Link(bool isTesting = false)
        {
            onConsole?.Invoke($"{Id} '{getType()}' Link, .isTesting: {isTesting}");
            base.Link(isTesting);
            // Each child gets the list's logging and exception handlers before its own Link runs,
            // so its messages go through this list.
            foreach (var child in children())
            {
                child.onConsole = writeConsole;
                child.onException = onException;
                child.Link(isTesting);
            }
            // Press handlers are wired only when the pager exists. Otherwise onPrevious and onNext
            // are never raised.
            if (Previous  != null)
            {
                Previous.onButtonPressed = onPreviousPressed;
            }
            if (Next != null)
            {
                Next.onButtonPressed = onNextPressed;
            }
        }
        /// <summary>
        /// Yields the header, then the pager buttons, then the rows, skipping any child that was
        /// not created.
        /// </summary>
        IEnumerable<CPLLCSDKExtensionUIBase> children()
        {
            if (Header != null)
            {
                yield return Header;
            }
            if (Previous != null)
            {
                yield return Previous;
            }
            if (Next != null)
            {
                yield return Next;
            }
            foreach (var row in Rows)
            {
                yield return row;
            }
        }
        public override void establishProperties()
        {
            onConsole?.Invoke($"{Id} {getType()} establishProperties, .Maximum = {Number}, .hasHeader = {hasHeader}, .hasPager = {hasPager}");
            foreach (var child in children())
            {
                child.establishProperties();
            }
        }

        /// <summary>
        /// Only the pager buttons establish actions. The header and rows have none.
        /// </summary>
        public override void establishActions()
        {
            onConsole?.Invoke($"{Id} {getType()} establishActions, .hasPager = {hasPager}");
            Previous?.establishActions();
            Next?.establishActions();
        }
        void onPreviousPressed()
        {
            onConsole?.Invoke($"{Id} '{getType()}' Previous Pressed");
            onPrevious?.Invoke();
        }
        void onNextPressed()
        {
            onConsole?.Invoke($"{Id} '{getType()}' Next Pressed");
            onNext?.Invoke();
        }
        public override string createUI(int indent = 12)
        {
            onConsole?.Invoke($"{Id} '{getType()}' createUI, .indent: {indent}");
            var sb = new StringBuilder();
            // The button group comes before the header in the markup. Previous and Next are always
            // non-null here, because the constructor creates them whenever hasPager is set.
            if (hasPager)
            {
                sb.Append(CPLLCSDKUIX.uiButtonGroupBegin(indent + 3));
                sb.Append(Previous.createUI(indent + 6));
                sb.Append(Next.createUI(indent + 6));
                sb.Append(CPLLCSDKUIX.uiButtonGroupEnd(indent + 3));
            }
            if (hasHeader)
            {
                sb.Append(Header.createUI(indent + 3));
            }
            foreach (var row in Rows)
            {
                sb.Append(row.createUI(indent + 3));
            }
            return CPLLCSDKUIX.uiControlGroupBegin(indent) + sb.ToString() + CPLLCSDKUIX.uiControlGroupEnd(indent);
        }
        public override void initializeUI()
        {
            onConsole?.Invoke($"{Id} '{getType()}' initializeUI, .Lines.Count: {Lines.Count}");
            Header?.initializeUI();
            Previous?.initializeUI();
            Next?.initializeUI();
            // Rows are not initialized individually. refreshUI sets their text and visibility from
            // the current Lines instead.
            refreshUI();
        }
        public void setLines(IList<string> lines)
        {
            onConsole?.Invoke($"{Id} {getType()} setLines, .lines.Count : {lines?.Count ?? 0}, .Maximum: {Maximum}");
            // Stores a copy, so later changes to the caller's list have no effect. A null argument
            // clears the list, which hides every row.
            Lines = lines == null ? new List<string>() : new List<string>(lines);
            if(Lines.Count > Maximum)
            {
                onConsole?.Invoke($"{Id} {getType()} setLines, hide {Lines.Count - Maximum} line(s) as .Maximum is {Maximum}");
            }
            refreshUI();
        }
        void refreshUI()
        {
            onConsole?.Invoke($"{Id} '{getType()}', refreshUI, .Lines.Count: {Lines.Count}");
            // Loops over the rows, not the lines, so lines beyond Maximum are kept but never
            // shown. For example, 5 lines in 30 rows show rows 0 to 4 and hide rows 5 to 29.
            for (int i = 0; i < Rows.Count; ++i)
            {
                if(i < Lines.Count)
                {
                    // A null entry still makes its row visible, with empty text.
                    Rows[i].updateUI(Lines[i] ?? string.Empty, string.Empty, string.Empty, string.Empty, true);
                }
                else
                {
                    Rows[i].updateUI(string.Empty, string.Empty, string.Empty, string.Empty, false);
                }
            }
        }
        public void setHeader(string title, string line = "")
        {
            onConsole?.Invoke(Id + " " + getType() + " setTitle " + title + "/" + line);
            // Does nothing when the list was built without a header.
            Header?.setText(title, line, string.Empty, string.Empty);
        }
        public void setPager(bool previous, bool next)
        {
            onConsole?.Invoke($"{Id} {getType()} setPager, .previous: {previous}, .next: {next}");
            // Does nothing without a pager. Each flag is passed as the first argument to the
            // matching button's updateUI, with true as the second.
            Previous?.updateUI(previous, true);
            Next?.updateUI(next, true);
        }
    }
}
