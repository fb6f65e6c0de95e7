/*
 * Wraps one objective string across up to four text boxes mounted on the owner. At registration it
 * collects the non-null snippets in order 1 to 4 and picks a font that fits a sample string in the
 * first box. It caches that font and the box's pixel size, adds a tick callback, and stores itself
 * in one of two static slots according to Is169Obj. The first tick, or an earlier direct call,
 * runs setDialog once. setDialog fills the boxes greedily with whole words and mounts each box on
 * its link point. Instance returns the slot that matches the current screen aspect.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Lordato.Dialog
{
    [TorqueXmlSchemaType]
    public class InGameReqDescriptions : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        #region Properties

        #region Dialog

        /// <summary>
        /// The first tick passes this text to setDialog when setDialog has not already run.
        /// </summary>
        private string _dialog = "";

        public string Dialog
        {
            get { return _dialog; }
            set { _dialog = value; }
        }
        #endregion

        #region DialogSnippets

        /// <summary>
        /// Any subset may be set; only the non-null ones become boxes, in the order 1 to 4.
        /// </summary>
        private T2DSceneObject _dialogSnippet3;
        private T2DSceneObject _dialogSnippet1;
        private T2DSceneObject _dialogSnippet2;
        private T2DSceneObject _dialogSnippet4;

        /// <summary>
        /// Both values come from the first snippet at registration, so every box is wrapped against
        /// the first box's width.
        /// </summary>
        private Resource<SpriteFont> myFont;
        private Vector2 myDialogBoxPixelSize;
        /// <summary>
        /// Equals the number of non-null snippets, and so the length of _dialogSnippets.
        /// </summary>
        private int numDialogs;
        private List<T2DSceneObject> _dialogSnippets = new List<T2DSceneObject>();
        private static List<T2DSceneObject> _dialogs = new List<T2DSceneObject>();

        public T2DSceneObject DialogSnippet1 { get { return _dialogSnippet1; } set { _dialogSnippet1 = value; } }
        public T2DSceneObject DialogSnippet2 { get { return _dialogSnippet2; } set { _dialogSnippet2 = value; } }
        public T2DSceneObject DialogSnippet3 { get { return _dialogSnippet3; } set { _dialogSnippet3 = value; } }
        public T2DSceneObject DialogSnippet4 { get { return _dialogSnippet4; } set { _dialogSnippet4 = value; } }

        #endregion

        #region 169

        /// <summary>
        /// Each registration writes the slot chosen by its own Is169Obj, replacing any earlier
        /// holder of that slot.
        /// </summary>
        private static InGameReqDescriptions _169Desc;
        private static InGameReqDescriptions _43Desc;

        private bool _is169obj;

        public bool Is169Obj
        {
            get { return _is169obj; }
            set { _is169obj = value; }
        }

        /// <summary>
        /// Returns null when no instance with the matching flag has registered.
        /// </summary>
        public static InGameReqDescriptions Instance
        {
            get
            {
                if (Utils.ResolutionUtils.is16x9())
                {
                    return _169Desc;
                }
                else
                {
                    return _43Desc;
                }
            }
        }

        #endregion

        #endregion

        #region ITickObject implementation

        public virtual void ProcessTick(Move move, float dt)
        {
            // setDialog sets _dialogSet itself, so this call happens at most once, and never if
            // setDialog was already called directly.
            if (!_dialogSet)
            {
                setDialog(_dialog);
            }
        }

        public virtual void InterpolateTick(float k)
        {

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            InGameReqDescriptions comp = obj as InGameReqDescriptions;
            comp.DialogSnippet1 = this.DialogSnippet1;
            comp.DialogSnippet2 = this.DialogSnippet2;
            comp.DialogSnippet3 = this.DialogSnippet3;
            comp.DialogSnippet4 = this.DialogSnippet4;
            comp.Dialog = this.Dialog;
            comp.Is169Obj = this.Is169Obj;
        }

        #endregion

        private bool _dialogSet;

        public void setDialog(string dialog)
        {
            // The flag is set first, so the tick check stops retrying even when the text is
            // supplied here instead of from Dialog.
            _dialogSet = true;

            // index walks the whole text across all boxes; pendingWord holds the word in progress,
            // and boxText holds the words already placed in the current box.
            int index = 0;
            int i = 0;
            string pendingWord = "";
            string boxText = "";

            while (i < numDialogs)
            {
                // Each pass adds one character and measures the placed words, the partial word and
                // one trailing space. The loop breaks as soon as that is wider than the box,
                // leaving the partial word in pendingWord to start the next box.
                while (index < dialog.Length)
                {
                    char letter = dialog[index++];

                    pendingWord += letter;
                    if (myDialogBoxPixelSize.X < myFont.Instance.MeasureString(boxText + pendingWord + " ").X)
                    {
                        break;
                    }
                    else
                    {
                        // A space ends a word that still fits, so the word and its space move into
                        // the box. For example, with "go to the door" in a box that fits "go to "
                        // but not "go to the ", box 1 gets "go to " and "the" carries over, so box
                        // 2 gets "the door".
                        if (letter == ' ')
                        {
                            boxText += pendingWord;
                            pendingWord = "";
                        }
                    }
                }

                // At the end of the text, the last partial word goes into the current box if it fits
                // there (else it starts the next box), and any later boxes receive empty text.
                if (index >= dialog.Length && myDialogBoxPixelSize.X >= myFont.Instance.MeasureString(boxText + pendingWord).X)
                {
                    boxText += pendingWord;
                    pendingWord = "";
                }

                // Each snippet object must carry an InSceneTextElement component.
                Lordato.GUI.InSceneTextElement insceneText =
                    _dialogSnippets[i].Components.FindComponent<Lordato.GUI.InSceneTextElement>();
                insceneText.currentView = CampaignView.Instance;
                insceneText.Text = boxText;
                // Only the placed words are cleared; pendingWord keeps any split word so it starts
                // the next box.
                boxText = "";

                // This is the same sample used to choose the font in _OnRegister, so the element's
                // layout matches the wrap width.
                if (Utils.ResolutionUtils.is16x9())
                {
                    insceneText.OurSample = Lordato.GUI.InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumpedOverTheRail;
                }
                else
                {
                    insceneText.OurSample = Lordato.GUI.InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumped;
                }

                // Text elements that are not yet registered keep the values set above.
                if (insceneText.SceneObject != null && insceneText.SceneObject.IsRegistered)
                {
                    insceneText.onRegCode();
                }
                i++;
            }

            for (int j = 0; j < numDialogs; j++)
            {
                // Box j mounts at "LinkPoint" followed by j+1, so the owner needs one link point
                // for each box, numbered from 1.
                _dialogSnippets[j].Mount(SceneObject, "LinkPoint" + (j + 1), true);
                _dialogSnippets[j].SnapToMount();
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) return false;

            // The order in which snippets are added here sets the order in which boxes are filled.
            if(_dialogSnippet1 != null)
            {
                _dialogSnippets.Add(_dialogSnippet1);
                numDialogs++;
            }

            if (_dialogSnippet2 != null)
            {
                _dialogSnippets.Add(_dialogSnippet2);
                numDialogs++;
            }

            if (_dialogSnippet3 != null)
            {
                _dialogSnippets.Add(_dialogSnippet3);
                numDialogs++;
            }

            if (_dialogSnippet4 != null)
            {
                _dialogSnippets.Add(_dialogSnippet4);
                numDialogs++;
            }

            // This block reads _dialogSnippets[0], so at least one snippet must be set.
            int font;

            if (Utils.ResolutionUtils.is16x9())
            {
                font = Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(_dialogSnippets[0].Size),
                    Lordato.GUI.InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumpedOverTheRail.ToString());
            }
            else
            {
                font = Utils.FontUtils.getBestFont(CampaignView.Instance.toScreenSize(_dialogSnippets[0].Size),
                    Lordato.GUI.InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumped.ToString());
            }

            myFont = ResourceManager.Instance.LoadFont(@"data\font\BankGothic" + font);
            // This width is the limit each line is measured against in setDialog.
            myDialogBoxPixelSize = CampaignView.Instance.toScreenSize(_dialogSnippets[0].Size);

            // Without this callback ProcessTick never runs, and the text from Dialog would never
            // be placed.
            ProcessList.Instance.AddTickCallback(owner, this);

            if (_is169obj) _169Desc = this;
            else _43Desc = this;

            // Outside campaign play the owner is marked for deletion, after the static slot and
            // tick callback above have already been set.
            if (!Globals.CampaignGlobals.inCampaign)
            {
                SceneObject.MarkForDelete = true;
            }

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
