/*
 * Holds the settings for one menu list entry: a name, optional callbacks that take an int ID, a
 * decide sound ID and extra text lines. Every callback starts null. The sound ID defaults to
 * "NONE", and the text list starts empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
    public class MenuListModuleParameterBase
    {
        public delegate void Callback(int id);

        private string name;
        public Callback decideCallback = null;
        public Callback cancelCallback = null;
        public Callback focusCallback = null;
        public Callback function1CallBack = null;
        public Callback function2CallBack = null;
        public Callback function3CallBack = null;
        public Callback function4CallBack = null;
        public Callback downLimitCallBack = null;
        private string decideSeID = "NONE";
        public List<string> extensionText = new List<string>();
        public void SetName(string setName){ name = setName; }
        public string GetName() { return name; }
        public void SetDecideSeID(string setID) { decideSeID = setID; }
        public string GetDecideSeID() { return decideSeID; }
    }
}
