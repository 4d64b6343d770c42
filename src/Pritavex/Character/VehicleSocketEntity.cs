/*
 * Serializable state of one trait-chip socket: whether it is open and the id of the chip it holds.
 * ChangeSocketState frees any held chip's owner and clears its id before setting the flag and
 * firing OnChangeSocketState. GetTraitChip resolves the id through GameManager and falls back to
 * NotOwned when that lookup throws ArgumentException. SetTraitChip accepts a chip only while the
 * socket is open.
 */
using System;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    [Serializable]
    public class VehicleSocketEntity
    {
        [SerializeField]
        private bool _open;
        public bool IsOpen => _open;

        [SerializeField]
        private string _traitChipEntityId;

        [NonSerialized]
        private UnityEvent _onChangeSocketState = new UnityEvent();

        /// <summary>
        /// Fallback that GetTraitChip returns when the GameManager lookup throws ArgumentException.
        /// </summary>
        [NonSerialized]
        private ItemVehicleTraitChipEntity _notOwned;

        public ItemVehicleTraitChipEntity NotOwned
            {
                  set { this._notOwned = value; }
            }
            

            public UnityEvent OnChangeSocketState => _onChangeSocketState;


           /// <summary>
           /// Any held chip is released and its id cleared before the flag changes. After this call
           /// the socket holds no chip, whether it opens or closes.
           /// </summary>
           public void ChangeSocketState(bool open)
        {
            if (!string.IsNullOrEmpty(_traitChipEntityId))
            {
                (Singleton<GameManager>.Instance.GetVehicleTraitChipEntity(_traitChipEntityId) as VehicleEntity
                    .IVehicleOwnership)?.SetOwner(null);
                _traitChipEntityId = "";
            }

            this._open = open;
            this._onChangeSocketState.Invoke();
        }

        public ItemVehicleTraitChipEntity GetTraitChip()
        {
            ItemVehicleTraitChipEntity result = null;
            if (!string.IsNullOrEmpty(_traitChipEntityId))
            {
                try
                {
                    result = Singleton<GameManager>.Instance.GetVehicleTraitChipEntity(_traitChipEntityId);
                }
                catch (ArgumentException e)
                {
                    if (_notOwned != null)
                    {
                        result = _notOwned;
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            return result;
        }

        public void SetTraitChip(ItemVehicleTraitChipEntity traitChipEntity)
        {
            if (traitChipEntity != null)
            {
                // Fitting a chip into a closed socket throws InvalidProgramException, while
                // clearing with null is allowed in either state.
                if (!IsOpen)
                {
                    throw new InvalidProgramException("This socket is not opened.");
                }

                _traitChipEntityId = traitChipEntity?.EntityId;
            }
            else
            {
                _traitChipEntityId = null;
            }
        }
    }
}
