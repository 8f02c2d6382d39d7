/*
 * Exercises the UI system. Three dialogs each get a recording Lua table that appends the name of
 * every callback to a shared list. The dialog matrix and an index map decide which dialogs stay
 * shown together, and rollbacks step back to the previous dialog and then to home. The second test
 * covers the event handle, cached UI data, and UITools keyed lookups on an instantiated copy.
 */
using System;
using System.Collections.Generic;
using U3DTools.UISystem;
using UnityEngine;
using Xunit;

namespace ARunGame.Tests
{
    public class UITests
    {
        /// <summary>
        /// Dialog ids; InitMatrixIndex maps them to rows and columns 0, 1 and 2 of the dialog
        /// matrix.
        /// </summary>
        const ushort HOME = 10, LIST = 11, POPUP = 12;
        readonly List<string> m_lstCalls = new List<string>();

        /// <summary>
        /// Implements the Lua table interface by appending "name.function" to the test's call list,
        /// so the order of callbacks can be asserted.
        /// </summary>
        class Table : IUILuaTableHelp
        {
            readonly string m_name;
            readonly List<string> m_calls;
            public Table(string name, List<string> calls) { m_name = name; m_calls = calls; }
            public void CallFunction(string func) { m_calls.Add(m_name + "." + func); }
        }

        public UITests()
        {
            Game.Reset();
            new GameObject("UIRoot").AddComponent<RectTransform>();
            StaticDataManager.instance.Init();
        }

        /// <summary>
        /// Registers a dialog with the given id and name, resource 85001 and a recording table. As
        /// the first assertion shows, AddDialog calls OnInit at once.
        /// </summary>
        UIDialog Add(ushort id, string name)
        {
            UIDialog dialog = new UIDialog();
            dialog.SetID(id);
            dialog.SetName(name);
            dialog.SetResourceID(85001);
            dialog.SetLuaTable(new Table(name, m_lstCalls));
            UIManager.instance.AddDialog(dialog);
            return dialog;
        }

        static bool Shown(string name) { return GameObject.Find(name) != null; }

        [Fact]
        public void Dialogs_roll_back_to_the_cached_dialog_then_home_and_widgets_join_a_dialog()
        {
            // With these entries, showing Popup keeps List on screen, and the rollback results
            // below follow from them.
            UIManager.instance.InitDialogMatrix(new int[,] { { 1, 0, 0 }, { 0, 1, -1 }, { 0, 1, 1 } });
            UIManager.instance.InitMatrixIndex(new Dictionary<ushort, int> { { HOME, 0 }, { LIST, 1 }, { POPUP, 2 } });
            UIManager.instance.SetHomeUIID(HOME);
            Add(HOME, "Home");
            UIDialog list = Add(LIST, "List");
            Add(POPUP, "Popup");
            Assert.Equal(new[] { "Home.OnInit", "List.OnInit", "Popup.OnInit" }, m_lstCalls);

            UIManager.instance.ShowDialog(HOME);
            UIManager.instance.ShowDialog(LIST);
            UIManager.instance.ShowDialog(POPUP);
            Assert.True(Shown("List") && Shown("Popup"));

            // The first rollback hides Popup and keeps List. The second returns to Home and fires
            // Popup.OnInvisible. A third, already at Home, stays there.
            UIManager.instance.UIRollback();
            Assert.True(Shown("List"));
            Assert.False(Shown("Popup"));
            UIManager.instance.UIRollback();
            Assert.True(Shown("Home"));
            Assert.False(Shown("List"));
            Assert.Contains("Popup.OnInvisible", m_lstCalls);
            UIManager.instance.UIRollback();
            Assert.True(Shown("Home"));

            UIWidget widget = new UIWidget();
            widget.SetResourceID(85001);
            // The widget is created under the given parent, Home, and receives a UITools instance.
            GameObject made = UIManager.instance.AddWidget(widget, GameObject.Find("Home").GetComponent<RectTransform>());
            Assert.Equal("Home", made.transform.parent.name);
            Assert.NotNull(widget.GetUITools());
            Assert.Empty(Game.Problems);
        }

        [Fact]
        public void Ui_events_cached_data_and_keyed_components()
        {
            int called = 0;
            // Adding, calling and removing the event each return true. Once the event is removed,
            // calling it returns false.
            Assert.True(UIEventHandle.instance.AddEvent(1, () => called++));
            Assert.True(UIEventHandle.instance.CallEvent(1));
            Assert.Equal(1, called);
            Assert.True(UIEventHandle.instance.RemoveEvent(1));
            Assert.False(UIEventHandle.instance.CallEvent(1));

            // A second SetValue for key 7 overwrites the first. Reading the value as another type
            // throws, and a second removal reports false.
            UICachedData.instance.SetValue(7, 5u);
            UICachedData.instance.SetValue(7, 6u);
            Assert.Equal(6u, UICachedData.instance.GetValue<uint>(7));
            Assert.Throws<Exception>(() => UICachedData.instance.GetValue<string>(7));
            Assert.True(UICachedData.instance.RemoveValue(7));
            Assert.False(UICachedData.instance.RemoveValue(7));

            GameObject panel = new GameObject("Panel");
            Transform title = new GameObject("Title").transform;
            title.SetParent(panel.transform);
            // Items are keyed as name, underscore and component type. The lookup on the copy must
            // return the copy's own child, and an unknown name throws.
            panel.AddComponent<UITools>().m_dicItems.Add("Title_Transform", title);
            GameObject copy = UnityEngine.Object.Instantiate(panel);
            Assert.Same(copy.transform.GetChild(0), copy.GetComponent<UITools>().GetComponet<Transform>("Title"));
            Assert.Throws<Exception>(() => copy.GetComponent<UITools>().GetComponet<Transform>("Subtitle"));
        }
    }
}
