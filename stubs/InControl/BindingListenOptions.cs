// Stand-in for the InControl input library (not available here): rules and callbacks for capturing a new binding.
using System;

namespace InControl
{
    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public bool AllowDuplicateBindingsPerSet;
        public bool UnsetDuplicateBindingsOnSet;

        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }
}
