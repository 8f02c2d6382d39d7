/*
 * Owns the registered dialogs and decides which are visible and in what order. AddDialog
 * instantiates a dialog's prefab under the scene's UIRoot and leaves it hidden. ShowDialog shows a
 * dialog, hides any visible dialog the cover matrix marks REJECT against it, reorders siblings by
 * that matrix, and records the dialog on a back stack that UIRollback pops to return to the
 * previous or home dialog. InitDialogMatrix, InitMatrixIndex and SetHomeUIID must all run before
 * showing, as CheckInitState asserts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using U3DTools.Assets;

namespace U3DTools.UISystem
{
    public class UIManager
    {
        public static UIManager instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new UIManager();
                }

                return m_instance;
            }
        }

        private Transform m_transUIRoot = null;
        private Dictionary<ushort, UIDialog> m_DicDialogs = null;

        /// <summary>
        /// Ids of the dialogs currently visible.
        /// </summary>
        private List<ushort> m_lstCurrShowDialogs = null;
        /// <summary>
        /// Back stack of shown dialog ids; the home dialog is never on it.
        /// </summary>
        private Stack<ushort> m_CachedDialogs = null;

        /// <summary>
        /// Cover relation between dialogs, indexed by the rows and columns that m_dicMatrixIndex
        /// gives each dialog id.
        /// </summary>
        private UICoverType[,] m_arrDialogMatrix = null;
        private Dictionary<System.UInt16, System.Int32> m_dicMatrixIndex = null;
        private bool m_bMatrixInited = false;
        private bool m_bMatrixIndexInited = false;

        private System.UInt16 m_wHomeUI;
        private bool m_bHomeIDInited = false;

        private UIManager()
        {      
            m_DicDialogs = new Dictionary<ushort, UIDialog>();
            m_lstCurrShowDialogs = new List<System.UInt16>();
            m_CachedDialogs = new Stack<System.UInt16>();
            m_dicMatrixIndex = new Dictionary<ushort, int> ();

            // Looks up UIRoot, so the first access to instance must happen after the scene
            // contains an object named UIRoot.
            InitUIRoot();
        }

        public bool InitDialogMatrix(int[,] matrix)
        {
            // Each int is cast to UICoverType, so the values must match that enum.
            m_arrDialogMatrix = new UICoverType[matrix.GetLength(0), matrix.GetLength(1)];

            for (int i = 0; i < matrix.GetLength(0); ++i)
            {
                for (int j = 0; j < matrix.GetLength(1); ++j)
                {
                    m_arrDialogMatrix[i, j] = (UICoverType)matrix[i, j];
                }
            }

            m_bMatrixInited = true;

            return true;            
        }

        public bool InitMatrixIndex (Dictionary<System.UInt16, System.Int32>  dic)
        {
            // Keeps the caller's dictionary itself rather than a copy, so later changes to it are
            // seen here.
            m_dicMatrixIndex = dic;  
            m_bMatrixIndexInited = true;

            return true;
        }

        private bool InitUIRoot()
        {
            GameObject obj = GameObject.Find("UIRoot");
            Debug.Assert(obj!=null,"UIRoot not exits!");
            m_transUIRoot = obj.transform;

            return true;
        }

        public void SetHomeUIID(System.UInt16 id)
        {
            m_wHomeUI = id;
            m_bHomeIDInited = true;
        }

        private void CheckInitState()
        {
            Debug.Assert (m_bMatrixInited && m_bHomeIDInited && m_bMatrixIndexInited, "UImanager not init!!");
            Debug.Assert (m_transUIRoot != null, "No UIRoot");
        }

        public GameObject AddWidget (UIWidget w, RectTransform parent)
        {
            CheckInitState ();

            Debug.Assert (parent != null, "parent == null");

            GameObject prefab = AssetsManager.instance.LoadAsset<GameObject> (w.GetResourceID ());
            Debug.AssertFormat (prefab != null, "Cant find prefab : {0}", w.GetResourceID ());
            w.m_objSelf = GameObject.Instantiate (prefab);
            w.m_transSelf = w.m_objSelf.GetComponent<RectTransform> ();
            // Passing false keeps the prefab's local layout instead of its world position.
            w.m_objSelf.GetComponent<RectTransform> ().SetParent (parent, false);

            UITools uiTools = w.m_objSelf.GetComponent<UITools> ();
            Debug.Assert (uiTools != null, "uiTools == null");
            w.SetUITools (uiTools);

            return w.m_objSelf;
        }

        /// <summary>
        /// 添加对话框.
        /// </summary>
        /// <returns>是否添加成功.</returns>
        /// <param name="dialog">Dialog.</param>
        public bool  AddDialog(UIDialog dialog)
        {
            Debug.AssertFormat (!m_DicDialogs.ContainsKey (dialog.GetID()), "Already add dialog : {0}", dialog.GetID());

            GameObject prefab = AssetsManager.instance.LoadAsset<GameObject> (dialog.GetResourceID ());
            Debug.AssertFormat (prefab != null, "Cant locate prefab : {0}", dialog.GetResourceID ());
            dialog.m_objSelf = GameObject.Instantiate (prefab);
            dialog.m_objSelf.name = dialog.GetName ();
            dialog.m_transSelf = dialog.m_objSelf.GetComponent<RectTransform>();
            Debug.Assert (dialog.m_transSelf != null, "dialog.m_transSelf == null");
            // Attached under UIRoot, keeping its local layout.
            dialog.m_transSelf.SetParent (m_transUIRoot, false);

            UITools uiTools = dialog.m_objSelf.GetComponent<UITools> ();
            Debug.Assert (uiTools != null, "uiTools == null");
            dialog.SetUITools (uiTools);

            m_DicDialogs.Add (dialog.GetID(), dialog);
            // The dialog is registered and OnInit runs while the object is still in the prefab's
            // active state; only afterwards is it hidden.
            dialog.OnInit ();

            //默认隐藏对话框
            dialog.m_objSelf.SetActive (false);

            return true;
        }

        public bool ShowDialog(ushort id)
        {
            CheckInitState();
            Debug.AssertFormat(m_DicDialogs.ContainsKey(id), "No dialog : {0}", id);

            //记录当前最前现实界面
            if (!m_lstCurrShowDialogs.Contains(id))
                m_lstCurrShowDialogs.Add(id);

            m_DicDialogs[id].Show();

            // The new dialog is shown before the adjustment, and the stack push comes last, so a
            // rollback finds it on top.
            AdjustDialog(id);
            PushCacheStack(id);

            return true;
        }

        private bool AdjustDialog(ushort id)
        {
            CheckInitState ();
            Debug.AssertFormat(m_DicDialogs.ContainsKey(id), "No dialog : {0}", id);

            // Walks backwards because HideDialog removes entries from this list; removing at or
            // after i leaves the unvisited indices valid.
            for (int i = m_lstCurrShowDialogs.Count - 1; i >= 0; --i)
            {
                if (m_lstCurrShowDialogs [i] == id)
                {
                    continue;
                }
                else if (m_arrDialogMatrix[m_dicMatrixIndex[id], m_dicMatrixIndex[m_lstCurrShowDialogs[i]]] == UICoverType.REJECT)
                {
                    // The matrix row belongs to the dialog being shown and the column to the one
                    // already visible.
                    if (!HideDialog(m_lstCurrShowDialogs[i]))
                        return false;
                }                
            }

            // Orders the visible ids by the negated matrix entry for each pair, so a pair's cover
            // value decides which comes first.
            m_lstCurrShowDialogs.Sort ((a, b) => {
                return -(int)m_arrDialogMatrix [m_dicMatrixIndex[a], m_dicMatrixIndex[b]];
            });

            //调整UI层级关系
            for (int i = 0; i < m_lstCurrShowDialogs.Count; ++i)
            {
                // Each dialog is moved to sibling index 0 in turn, so the list [A, B, C] ends as
                // C, B, A. Later siblings draw on top, so A, the first in the sorted list, ends up
                // topmost.
                var dialog = m_DicDialogs [m_lstCurrShowDialogs [i]];
                dialog.m_transSelf.SetAsFirstSibling ();
            }

            return true;
        }

        private bool HideDialog(ushort id)
        {
            CheckInitState();
            Debug.AssertFormat(m_DicDialogs.ContainsKey(id), "No dialog : {0}", id);
            m_DicDialogs[id].Hide();

            if (m_lstCurrShowDialogs.Contains(id))
                m_lstCurrShowDialogs.Remove(id);

            return true;
        }

        public bool UIRollback()
        {
            CheckInitState();
            // True with two or more entries. With [A, B] and B on top, B is hidden and A is shown;
            // ShowDialog pushes A back, leaving [A].
            if (CheckCacheStack())
            {
                UInt16 roll = PopCacheStack();
                UInt16 resume = PopCacheStack();

                //关闭当前界面
                HideDialog(roll);

                //打开缓存界面
                ShowDialog(resume);
            }
            else
            {
                //主界面显示时缓存栈为空
                if (m_CachedDialogs.Count > 0)
                {
                    // With one entry, that dialog is popped and hidden. The home dialog is then
                    // shown, and showing it clears the stack.
                    UInt16 roll = PopCacheStack();
                    HideDialog(roll);
                }
                ShowDialog(m_wHomeUI);
            }

            return true;
        }

        private void PushCacheStack(UInt16 id)
        {
            // Showing home clears the history. Re-showing the dialog already on top is not pushed
            // again, so the stack does not grow.
            if (id == m_wHomeUI)
                ClearCacheStack();
            else if (m_CachedDialogs.Count == 0 || m_CachedDialogs.Peek () != id)
                m_CachedDialogs.Push (id);
        }

        private bool CheckCacheStack()
        {
            return m_CachedDialogs.Count > 1;
        }

        private UInt16 PopCacheStack()
        {
            return m_CachedDialogs.Pop ();
        }

        private void ClearCacheStack()
        {
            m_CachedDialogs.Clear ();
        }

        //单例实例
        private static UIManager m_instance = null;
    }
}
