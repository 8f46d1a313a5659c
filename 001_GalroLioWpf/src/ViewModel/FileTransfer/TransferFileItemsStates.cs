/*
 * Remembers the last seen progress of each transfer item, by id, so callers can tell whether an
 * item changed. It also records which failed ids were already reported. Stored states are cleared
 * when OnStart sees a different directory, compared case-insensitively, and are pruned in
 * OnComplete once no item is in progress. Failed ids are never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.FileTransfer;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    public class TransferFileItemsStates
    {
        private readonly Dictionary<Guid, TransferFileItemState> _states = new Dictionary<Guid, TransferFileItemState>();
        private readonly List<Guid> _failedIds = new List<Guid>();
        private string _currentDirectory = String.Empty;

        public void OnStart(string currentDirectory)
        {
            // "C:\Data" and "c:\data" count as the same directory here, so the stored states are
            // kept.
            if (!_currentDirectory.Equals(currentDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                _states.Clear();
                _currentDirectory = currentDirectory;
            }
        }

        public void OnComplete(List<TransferFileItem> transferFileItems)
        {
            // Pruning runs only when no item is in progress. For example, with states for A, B and
            // C and a finished list of A and B, the state for C is removed.
            if (!transferFileItems.Any(item => item.InProgress))
            {
                var notFound = new List<Guid>();

                // Clear state of items, which are not in the list
                foreach (var state in _states)
                {
                    if (!transferFileItems.Any(item => item.Id == state.Key))
                    {
                        notFound.Add(state.Key);
                    }
                }

                // Ids are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it throws.
                foreach (var guid in notFound)
                {
                    _states.Remove(guid);
                }
            }
        }

        public void Remove(Guid id)
        {
            _states.Remove(id);
        }

        /// <summary>
        /// Returns true for an unseen id, or when InProgress or Progress differs from the stored
        /// values; the new values are then stored. With a stored state of (true, 40), an item at
        /// (true, 40) gives false, and an item at (true, 55) gives true and stores 55.
        /// </summary>
        public bool EvalItemProcessing(TransferFileItem transferFileItem)
        {
            var result = false;
            if (_states.TryGetValue(transferFileItem.Id, out var state))
            {
                result = transferFileItem.InProgress != state.InProgress || transferFileItem.Progress != state.Progress;
            }
            else
            {
                result = true;
                state = new TransferFileItemState();                
                _states.Add(transferFileItem.Id, state);
            }

            if (result)
            {
                state.InProgress = transferFileItem.InProgress;
                state.Progress = transferFileItem.Progress;
            }

            return result;
        }

        /// <summary>
        /// Evaluate if this failed item processing should show message box
        /// </summary>        
        /// <param name="id"></param>
        /// <returns>True if item has never been failed before</returns>
        public bool EvalFailedItemShowMessage(Guid id)
        {
            var result = false;
            // The failed-id list is never cleared, so an id that fails again later returns false.
            if (!_failedIds.Contains(id))
            {
                _failedIds.Add(id);
                result = true;
            }
            return result;
        }
    }
}
