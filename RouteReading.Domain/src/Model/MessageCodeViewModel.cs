/*
 * Pairs a LookupItem with an optional message code type, a list index and a selectable flag. Id
 * and Value read through to the wrapped item on every access, so they follow any change to that
 * item.
 */
using System;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class MessageCodeViewModel
    {
        private LookupItem lookupItem;

        /// <summary>
        /// The shorter overloads chain to the full constructor and fill in -1 for index and false
        /// for selectable when those are not given.
        /// </summary>
        public MessageCodeViewModel(LookupItem item, MessageCodeType? codeType) : this(item, codeType, -1, false) { }
        public MessageCodeViewModel(LookupItem item, MessageCodeType? codeType, int index) : this(item, codeType, index, false) { }
        public MessageCodeViewModel(LookupItem item, MessageCodeType? codeType, bool selectable) : this(item, codeType, -1, selectable) { }
        public MessageCodeViewModel(LookupItem item, MessageCodeType? codeType, int index, bool selectable)
        {
            CodeType = codeType;
            lookupItem = item;
            Index = index;
            Selectable = selectable;
        }

        public MessageCodeType? CodeType { get; private set; }
        /// <summary>
        /// A null item is accepted by the constructor but makes this getter and Value throw.
        /// </summary>
        public int Id { get { return lookupItem.Id; } }
        public int Index { get; private set; }
        public bool Selectable { get; set; }
        public string Value { get { return lookupItem.Value; } }
    }
}
