// Stand-in for the InControl input library (not available here): a set of actions sampled from UnityEngine.Input once per frame, with saving, loading and rebinding.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        static readonly List<WeakReference<PlayerActionSet>> liveSets = new List<WeakReference<PlayerActionSet>>();

        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly ReadOnlyCollection<PlayerAction> actionsView;
        readonly WeakReference<PlayerActionSet> self;

        int sampledFrame = -1;
        PlayerAction listeningAction;
        BindingSource listeningReplaced;

        protected PlayerActionSet()
        {
            actionsView = actions.AsReadOnly();
            ListenOptions = new BindingListenOptions();
            self = new WeakReference<PlayerActionSet>(this);
            lock (liveSets)
            {
                liveSets.Add(self);
            }
        }

        public BindingListenOptions ListenOptions { get; set; }

        public ReadOnlyCollection<PlayerAction> Actions
        {
            get { return actionsView; }
        }

        public static void UpdateListening()
        {
            List<PlayerActionSet> sets = new List<PlayerActionSet>();
            lock (liveSets)
            {
                liveSets.RemoveAll(r => !r.TryGetTarget(out _));
                foreach (WeakReference<PlayerActionSet> reference in liveSets)
                {
                    if (reference.TryGetTarget(out PlayerActionSet set))
                    {
                        sets.Add(set);
                    }
                }
            }
            foreach (PlayerActionSet set in sets)
            {
                set.Update();
            }
        }

        protected PlayerAction CreatePlayerAction(string name)
        {
            PlayerAction action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive)
        {
            return new PlayerOneAxisAction(negative, positive);
        }

        /// <summary>
        /// The saved string is JSON in this stub, unlike InControl, which writes its own binary
        /// format encoded as text, so a string saved by one does not load in the other.
        /// </summary>
        public string Save()
        {
            Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
            foreach (PlayerAction action in actions)
            {
                data[action.Name] = action.SerializeBindings();
            }
            return JsonSerializer.Serialize(data);
        }

        public void Load(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            Dictionary<string, List<string>> saved;
            try
            {
                saved = JsonSerializer.Deserialize<Dictionary<string, List<string>>>(data);
            }
            catch (JsonException e)
            {
                Debug.LogError("Could not load bindings: " + e.Message);
                return;
            }
            if (saved == null)
            {
                return;
            }
            StopListening(listeningAction);
            foreach (PlayerAction action in actions)
            {
                if (saved.TryGetValue(action.Name, out List<string> texts) && texts != null)
                {
                    List<BindingSource> loaded = new List<BindingSource>();
                    foreach (string text in texts)
                    {
                        BindingSource binding = BindingSource.Deserialize(text);
                        if (!(binding is null))
                        {
                            loaded.Add(binding);
                        }
                    }
                    action.SetBindings(loaded);
                }
            }
            sampledFrame = -1;
        }

        public void Reset()
        {
            StopListening(listeningAction);
            foreach (PlayerAction action in actions)
            {
                action.ResetBindings();
            }
            sampledFrame = -1;
        }

        public void Destroy()
        {
            StopListening(listeningAction);
            lock (liveSets)
            {
                liveSets.Remove(self);
            }
        }

        internal void StartListening(PlayerAction action, BindingSource replaced)
        {
            listeningAction = action;
            listeningReplaced = replaced;
        }

        internal void StopListening(PlayerAction action)
        {
            if (action != null && listeningAction == action)
            {
                listeningAction = null;
                listeningReplaced = null;
            }
        }

        /// <summary>
        /// Actions are sampled here only when one is read or UpdateListening runs, and at most once
        /// per frame, unlike InControl, whose input manager updates every set each frame.
        /// </summary>
        internal void Update()
        {
            int frame = Time.frameCount;
            if (frame == sampledFrame)
            {
                return;
            }
            sampledFrame = frame;
            foreach (PlayerAction action in actions)
            {
                action.Sample();
            }
            if (listeningAction != null)
            {
                ListenForKey();
            }
        }

        /// <summary>
        /// Only keyboard keys are captured while listening in this stub, unlike InControl, which
        /// also captures controller and mouse input as its listen options allow;
        /// IncludeUnknownControllers is never read here.
        /// </summary>
        void ListenForKey()
        {
            foreach (KeyValuePair<Key, KeyCode> entry in KeyBindingSource.KeyCodes)
            {
                if (Input.GetKeyDown(entry.Value))
                {
                    OfferBinding(new KeyBindingSource(entry.Key));
                    return;
                }
            }
        }

        void OfferBinding(BindingSource binding)
        {
            PlayerAction action = listeningAction;
            BindingSource replaced = listeningReplaced;
            BindingListenOptions options = ListenOptions;

            if (options.OnBindingFound != null && !options.OnBindingFound(action, binding))
            {
                return;
            }
            if (listeningAction != action)
            {
                return;
            }
            if (action.HasBinding(binding) && binding != replaced)
            {
                Reject(action, binding, BindingSourceRejectionType.DuplicateBindingsDisallowedByAction);
                return;
            }
            foreach (PlayerAction other in actions)
            {
                if (other == action || !other.HasBinding(binding))
                {
                    continue;
                }
                if (options.UnsetDuplicateBindingsOnSet)
                {
                    other.RemoveBinding(binding);
                }
                else if (!options.AllowDuplicateBindingsPerSet)
                {
                    Reject(action, binding, BindingSourceRejectionType.DuplicateBindingsDisallowedBySet);
                    return;
                }
            }
            action.ReplaceBinding(replaced, binding, options.MaxAllowedBindings);
            StopListening(action);
            options.OnBindingAdded?.Invoke(action, binding);
        }

        void Reject(PlayerAction action, BindingSource binding, BindingSourceRejectionType reason)
        {
            ListenOptions.OnBindingRejected?.Invoke(action, binding, reason);
        }
    }
}
