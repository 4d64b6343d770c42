/*
 * Builds a menu list of fast-travel destinations and forwards the player's choice to the caller.
 * Initialize must run first: it stores the two callbacks, collects unlocked points, and gives the
 * entries to the ListController along with DecideTravel and CancelTravel as row handlers.
 * DecideTravel takes a row index straight into the stored entry list, so that list must keep the
 * same order as the rows handed to the controller.
 */
#pragma warning disable 0108
#pragma warning disable 0618

using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;


namespace Pritavex.UI.MainMenu
{

    public class TravelPointList : MonoBehaviour
    {
        public delegate void DecideCallBack(string sceneName, string pointName);

        public delegate void CancelCallBack();

        [SerializeField, Header("リストコントローラ")]
        private ListController _listController;
        
        private DecideCallBack _decideCallback;

        private CancelCallBack _cancelCallback;
        
        private List<ListControllerParamMap> _fastTravelListData = new();
        
        private class ListControllerParamMap : ListControllerParameterBase
        {
            public string sceneName;
            public string pointName;
        }

        public void Initialize(DecideCallBack decideCallback, CancelCallBack cancelCallback, bool notCancelLeft = false)
        {
            _decideCallback = decideCallback;
            _cancelCallback = cancelCallback;
            _listController.gameObject.SetActive(true);
            // Cleared so that repeated calls do not append duplicate rows.
            _fastTravelListData.Clear();
            
            
            var travelPointList = Singleton<MasterManager>.Instance.TravelPoint.List;
            
            var openPointIdList = new List<string>();
            foreach (var travelPoint in travelPointList)
            {
                // Points without a flag name are never listed.
                if (string.IsNullOrEmpty(travelPoint.FlagName)) continue;
                
                // A nonzero integer flag marks the point as unlocked.
                if (Singleton<GameManager>.Instance.GetIntegerFlag(travelPoint.FlagName) != 0)
                {
                    openPointIdList.Add(travelPoint.Id);
                }
            }
            
            foreach (var openPointId in openPointIdList)
            {
                var name = Singleton<MasterManager>.Instance.TravelPoint.Find(openPointId).PublicName;
                var param = new ListControllerParamMap();
                
                param.Initialize(ListController.FactorType.NAME_ONLY, name, false);
                param.sceneName = Singleton<MasterManager>.Instance.TravelPoint.Find(openPointId).SceneName;
                param.pointName = Singleton<MasterManager>.Instance.TravelPoint.Find(openPointId).MapPointName;

                // Points whose scene is named IB are left out even when unlocked.
                if (param.sceneName == "IB") continue;
                
                // Z01_T020 is moved to the top of the list, while other points keep their
                // master-data order.
                if (openPointId == "Z01_T020")
                    _fastTravelListData.Insert(0, param);
                else
                    _fastTravelListData.Add(param);
            }
            // With no usable points, a single placeholder row is added so the list is never empty.
            if (_fastTravelListData.Count == 0) SetTravelDummyData();
            
            var uiDialogData = new List<ListControllerParameterBase>();
            uiDialogData.AddRange(_fastTravelListData);

            _listController.SetMode(ListController.Mode.MAIN_MENU, false);
            // Wires the decide, cancel and focus handlers back into this class.
            _listController.Initialize(uiDialogData, 0, 8, DecideTravel, CancelTravel, FocusTravel);
            // When notCancelLeft is set, a do-nothing extension callback is installed in the list
            // controller.
            if(notCancelLeft) _listController.SetExtensionCallBack(() => { return; });
            _listController.SetActive(true);
        }

        public void DecideTravel(int id)
        {
            if (_decideCallback == null) return;
            // The id indexes _fastTravelListData, so picking the placeholder row passes empty
            // scene and point names.
            _decideCallback(_fastTravelListData[id].sceneName, _fastTravelListData[id].pointName);
        }

        public void CancelTravel(int id)
        {
            // Does nothing if Initialize was given a null cancel callback.
            if (_cancelCallback == null) return;
            _cancelCallback();
        }

        public void FocusTravel(int id)
        {
        }

        private void SetTravelDummyData()
        {
            var param = new ListControllerParamMap();
                
            param.Initialize(ListController.FactorType.NAME_ONLY, "トラベルポイントなし", false, 0, 0, 0, true, false);
            param.sceneName = "";
            param.pointName = "";
                
            _fastTravelListData.Add(param);
        }
        

    }

}
