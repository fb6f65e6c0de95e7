/*
 * Shows campaign conversation boxes that stack vertically and scroll up as earlier ones retire.
 * Every box registers into a static list shared by all instances. The first entry is TopDialog,
 * which rises toward the spawn slot every half second and pulls the rest of the chain after it.
 * Once a box sits at the top and is flagged Terminating, it deletes itself, and it passes the flag
 * on when more than two boxes remain or LastDialog is set. Callers fill a box with setTitle,
 * setImage and setDialog after registration, which has already cloned the four text lines and
 * chosen a font that fits them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.XNA;
using GarageGames.Torque.MathUtil;
using Lordato;
using Lordato.Dialog;
using Lordato.GUI;
using Lordato.Utils;

namespace Lordato.Dialog
{
    [TorqueXmlSchemaType]
    public class CampaignDialogComponent : TorqueComponent, ITickObject
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Templates: the 169 members serve 16:9 screens and the 43 members all other screens. Each
        /// box clones the set that matches ResolutionUtils.is16x9.
        /// </summary>
        public T2DSceneObject DialogTitle169
        {
            get { return _dialogTitle169; }
            set { _dialogTitle169 = value; }
        }
        private T2DSceneObject _dialogTitle169;

        public T2DSceneObject DialogSnippet169
        {
            get { return _dialogSnippet169; }
            set { _dialogSnippet169 = value; }
        }
        private T2DSceneObject _dialogSnippet169;

        public T2DSceneObject DialogFaces169
        {
            get { return _dialogFaces169; }
            set { _dialogFaces169 = value; }
        }
        private T2DSceneObject _dialogFaces169;

        public T2DSceneObject DialogTitle43
        {
            get { return _dialogTitle43; }
            set { _dialogTitle43 = value; }
        }
        private T2DSceneObject _dialogTitle43;

        public T2DSceneObject DialogSnippet43
        {
            get { return _dialogSnippet43; }
            set { _dialogSnippet43 = value; }
        }
        private T2DSceneObject _dialogSnippet43;

        public T2DSceneObject DialogFaces43
        {
            get { return _dialogFaces43; }
            set { _dialogFaces43 = value; }
        }
        private T2DSceneObject _dialogFaces43;
        
        // This Array holds all the text boxes that the dialog uses.
        // We initialize in _onRegister.
        // This will stay constant size of 4
        private List<T2DSceneObject> _dialogSnippets = new List<T2DSceneObject>();

        // Even though we currently have 4 text boxes, we want the highest
        // layer on the top, that will always be the last in the list.

        // To fake this, we have a static list that controls what shows up
        // on the top.  Right now we'll have it "show" the top 2 dialog boxes.
        private static List<T2DSceneObject> _dialogs = new List<T2DSceneObject>();

        /// <summary>
        /// The box currently rising to the top slot, and the only one that can retire. Whenever a
        /// box retires, this becomes the first remaining entry of _dialogs.
        /// </summary>
        public static T2DSceneObject TopDialog;
        /// <summary>
        /// Any non-null value makes each retirement or new registration flag the next box for
        /// termination, however many boxes remain.
        /// </summary>
        public static T2DSceneObject LastDialog;

        /// <summary>
        /// ProcessTick acts at most every updateSpeed seconds and treats each step as exactly that
        /// long. The top box therefore rises Size.Y * 0.5 * 0.66 = 0.33 of its height per step. A
        /// box one height below the slot arrives after four steps, two seconds in all, with the
        /// last step clamped.
        /// </summary>
        private float updateSpeed = 0.5f;
        private float rateOfSpeed = 0.66f;

        /// <summary>
        /// Set on the first box in _dialogs when the list grows past numDialogs. It is acted on
        /// only once that box is TopDialog and has reached topPosition.
        /// </summary>
        public bool Terminating;
        public int DialogIndex;
        private Resource<SpriteFont> myFont;
        /// <summary>
        /// Screen-pixel size of one text line, used as the wrap width in setDialog.
        /// </summary>
        private Vector2 myDialogBoxPixelSize;
        /// <summary>
        /// The owner's position at registration, taken before the box is moved below the previous
        /// one, so every box rises to the same spawn slot.
        /// </summary>
        private Vector2 topPosition;
        private bool _fadingOut;
        private float lastUpdate = 0;
        /// <summary>
        /// How many boxes may coexist before the oldest is flagged to retire.
        /// </summary>
        private int numDialogs = 2;

        /// <summary>
        /// Accumulates elapsed time and acts only once per updateSpeed. Any time left over past the
        /// threshold is discarded when the counter resets to zero.
        /// </summary>
        public virtual void ProcessTick(Move move, float dt) 
        {
            lastUpdate += dt;
            if (lastUpdate < updateSpeed)
                return;
            lastUpdate = 0;
            dt = updateSpeed;

            // Only the top box moves itself; its moveChainUp call repositions the others.
            if (CampaignDialogComponent.TopDialog == this.SceneObject)
            {
                if (this.SceneObject.Position != this.topPosition)
                {
                    // this is the top dialog, go ahead and move it up
                    this.SceneObject.Position -= new Vector2(0, SceneObject.Size.Y * dt * rateOfSpeed);

                    // Clamps the overshoot so the box stops exactly on the slot, which makes the
                    // inequality test above false on the next step.
                    if (this.SceneObject.Position.Y < this.topPosition.Y)
                        this.SceneObject.Position = this.topPosition;

                    this.moveChainUp();
                }
                else
                {
                    if (Terminating)
                    {
                        // Retiring: the box leaves the shared list, and the next one becomes
                        // TopDialog and starts rising on its own ticks.
                        this.SceneObject.MarkForDelete = true;
                        _dialogs.Remove(SceneObject);
                        if (_dialogs.Count > 0)
                            TopDialog = _dialogs[0];
                        else
                            TopDialog = null;

                        // With no boxes left, returns early and skips the text-line update below.
                        if (_dialogs.Count == 0)
                        {
                            return;
                        }

                        // Same rule as in _OnRegister: while boxes are still over the limit or
                        // LastDialog is set, the retirement cascades to the next box.
                        if (_dialogs.Count > numDialogs || LastDialog != null)
                        {
                            CampaignDialogComponent next = _dialogs[0].Components.FindComponent<CampaignDialogComponent>();
                            next.Terminating = true;
                        }

                    }
                }
            }

            // Reapplies the position, then snaps each of the four lines to its mount and copies
            // the result into the line's text element so the drawn text follows the box. This runs
            // for every box, top or not, and relies on _OnRegister having filled four lines.
            this.SceneObject.SetPosition(this.SceneObject.Position, true);

            for (int i = 0; i < 4; i++)
            {
                this._dialogSnippets[i].SnapToMount();
                InSceneTextElement el = this._dialogSnippets[i].Components.FindComponent<InSceneTextElement>();
                el.setPosition(this._dialogSnippets[i].Position);
            }
        }

        public virtual void InterpolateTick(float k) 
        {
        }
        
        /// <summary>
        /// Copies only the six template references, so a clone can build its own lines, title and
        /// face. Terminating and the cloned lines are not carried over here.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            CampaignDialogComponent dialogBoard = obj as CampaignDialogComponent;

            dialogBoard.DialogTitle169 = DialogTitle169;
            dialogBoard.DialogFaces169 = DialogFaces169;
            dialogBoard.DialogSnippet169 = DialogSnippet169;

            dialogBoard.DialogTitle43 = DialogTitle43;
            dialogBoard.DialogFaces43 = DialogFaces43;
            dialogBoard.DialogSnippet43 = DialogSnippet43;
        }

        /// <summary>
        /// Clones the face template for the current aspect ratio and mounts it on LinkPoint5 with
        /// flip inherited from the box. Its frame comes from looking up the description in the
        /// character image table.
        /// </summary>
        public void setImage(string _imageDescription)
        {
            T2DAnimatedSprite im_face;
            if (ResolutionUtils.is16x9())
            {
                im_face = DialogFaces169.Clone() as T2DAnimatedSprite;
            }
            else
            {
                im_face = DialogFaces43.Clone() as T2DAnimatedSprite;
            }
            TorqueObjectDatabase.Instance.Register(im_face);
            im_face.Mount(this.SceneObject, "LinkPoint5", true);
            im_face.InheritMountFlip = true;
            im_face.SnapToMount();
            im_face.SetAnimationFrame((int)Globals.Characters.imageDescriptToImageFrame[_imageDescription]);
        }

        /// <summary>
        /// Builds the speaker-name label on LinkPoint6 from the matching template. The same title
        /// string also keys CharacterFrameIndexes to pick the box's own animation frame, so the
        /// name selects the box artwork too.
        /// </summary>
        public void setTitle(string _title)
        {
            T2DSceneObject title;
            if (ResolutionUtils.is16x9())
            {
                title = DialogTitle169.Clone() as T2DSceneObject;
            }
            else
            {
                title = DialogTitle43.Clone() as T2DSceneObject;
            }
            
            InSceneTextElement titleText = title.Components.FindComponent<InSceneTextElement>();
            titleText.currentView = DialogView.Instance;
            titleText.Text = _title;
            TorqueObjectDatabase.Instance.Register(title);
            title.Mount(this.SceneObject, "LinkPoint6", true);

            if (ResolutionUtils.is16x9())
            {
                titleText.TextColor = Color.WhiteSmoke;
            }
            else
            {
                titleText.TextColor = Color.Black;
            }

            T2DAnimatedSprite sp = this.SceneObject as T2DAnimatedSprite;
            sp.SetAnimationFrame((int)Globals.Characters.CharacterFrameIndexes[_title]);
        }

        /// <summary>
        /// This method handles cutting the text up into manageable pieces,
        /// one piece for each of the four text boxes.
        /// </summary>
        /// <param name="dialog">The Complete Scene</param>
        public void setDialog(string dialog)
        {
            // cut holds the characters read since the last committed space; sentence holds the
            // whole words that fit the current line.
            string cut = "";
            string sentence = "";

            int lastChar = 0;
            int currentSnippet = 0;
            while (currentSnippet < 4)
            {
                while (lastChar < dialog.Length)
                {
                    char letter = dialog[lastChar++];
                    cut += letter;

                    // A character stays on the line only while sentence + cut plus a trailing
                    // space still fits myDialogBoxPixelSize.X, and a space commits the pending
                    // word. Example: if "the quick " fits but "the quick bro " does not, the loop
                    // breaks with cut = "bro", and that partial word carries into the next line.
                    if (myDialogBoxPixelSize.X >= myFont.Instance.MeasureString(sentence + cut + " ").X)
                    {
                        if (letter == ' ')
                        {
                            sentence += cut;
                            cut = "";
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // At the end of the text, the remaining partial word is flushed onto this line if
                // it fits there (else onto the next line). Any later lines get empty text, and text
                // that does not fit in four lines is dropped.
                if (lastChar >= dialog.Length && myDialogBoxPixelSize.X >= myFont.Instance.MeasureString(sentence + cut).X)
                {
                    // it took care of this, just throw in cut and get outta here
                    sentence += cut;
                    cut = "";
                }

                InSceneTextElement currCom = this._dialogSnippets[currentSnippet].Components.FindComponent<InSceneTextElement>();
                currCom.currentView = DialogView.Instance;
                currCom.Text = sentence;
                sentence = "";

                // Each line is registered here, so setDialog depends on _OnRegister having cloned
                // the four lines and loaded myFont.
                TorqueObjectDatabase.Instance.Register(_dialogSnippets[currentSnippet]);
                ++currentSnippet;
            }

            for (int i = 0; i < 4; i++)
            {
                _dialogSnippets[i].Mount(SceneObject, "LinkPoint" + (i+1), true);
                _dialogSnippets[i].SnapToMount();
            }
        }

        /// <summary>
        /// Stacks every later box exactly one height below its predecessor, using this box's height
        /// for all of them, so the whole chain follows the top box.
        /// </summary>
        private void moveChainUp()
        {
            for(int i = 1; i< _dialogs.Count; i++)
            {
                if (_dialogs.Count <= i)
                    return;
                _dialogs[i].Position = _dialogs[i - 1].Position + new Vector2(0, SceneObject.Size.Y);
            }
        }

        /// <summary>
        /// Handler for the SkipDialogs and EndingConversationCampaign events. Every registered box
        /// receives it, marks itself for deletion, drops any static reference to itself and empties
        /// the shared list.
        /// </summary>
        public void skipDialogs()
        {
            if (this.SceneObject == null)
                return;
            this.SceneObject.MarkForDelete = true;

            if (CampaignDialogComponent.TopDialog == this.SceneObject)
                CampaignDialogComponent.TopDialog = null;

            if (CampaignDialogComponent.LastDialog == this.SceneObject)
                CampaignDialogComponent.LastDialog = null;

            _dialogs.Clear();
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // we need to do the normal stuff.
            if (!(owner is T2DSceneObject))
                return false;

            EventRouter.Instance.add("SkipDialogs", skipDialogs);
            EventRouter.Instance.add("EndingConversationCampaign", skipDialogs);

            this.topPosition = this.SceneObject.Position;
            _dialogs.Add(this.SceneObject);

            // The first box becomes TopDialog at the slot. Each later box is placed one of its own
            // heights below the box registered just before it.
            if (CampaignDialogComponent.TopDialog == null)
                CampaignDialogComponent.TopDialog = owner as T2DSceneObject;
            else
                this.SceneObject.Position = _dialogs[_dialogs.Count - 2].Position + new Vector2(0, this.SceneObject.Size.Y);

            // Example: registering a third box makes the count 3 > 2, so the first box is flagged
            // and retires once it reaches the top.
            if (_dialogs.Count > numDialogs || LastDialog != null)
            {
                CampaignDialogComponent next = _dialogs[0].Components.FindComponent<CampaignDialogComponent>();
                next.Terminating = true;
            }

            // For every text record, add another text block
            if (Lordato.Utils.ResolutionUtils.is16x9())
            {
                // Each box gets its own four line objects cloned from the layout's template.
                // ProcessTick and setDialog index them 0 to 3.
                _dialogSnippets.Add(_dialogSnippet169.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet169.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet169.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet169.Clone() as T2DSceneObject);
            }
            else
            {
                _dialogSnippets.Add(_dialogSnippet43.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet43.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet43.Clone() as T2DSceneObject);
                _dialogSnippets.Add(_dialogSnippet43.Clone() as T2DSceneObject);
            }

            int bFont;

            // The font size number comes from getBestFont, given one line's screen size and a
            // sample sentence that is longer for 16:9. It is appended to the font file name.
            if (Lordato.Utils.ResolutionUtils.is16x9())
            {
                bFont = Utils.FontUtils.getBestFont(
                    CampaignView.Instance.toScreenSize(this._dialogSnippets[0].Size), 
                    InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumpedOverTheRail.ToString());
            }
            else
            {
                bFont = Utils.FontUtils.getBestFont(
                    CampaignView.Instance.toScreenSize(this._dialogSnippets[0].Size), 
                    InSceneTextElement.LongestTextSample.TheQuickBrownFoxJumpedOver.ToString());
            }
            
            myFont = ResourceManager.Instance.LoadFont(@"data\font\BankGothic" + bFont);

            myDialogBoxPixelSize = CampaignView.Instance.toScreenSize(this._dialogSnippets[0].Size);

            // Ticks begin only after the lines, font and wrap width above are ready, since
            // ProcessTick reads _dialogSnippets.
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        /// <summary>
        /// Clears any static reference to this box and unsubscribes both events. It does not remove
        /// the box from _dialogs; the retire path and skipDialogs do that.
        /// </summary>
        protected override void _OnUnregister()
        {
            if (CampaignDialogComponent.LastDialog == this.SceneObject)
                CampaignDialogComponent.LastDialog = null;
            if (CampaignDialogComponent.TopDialog == this.SceneObject)
                CampaignDialogComponent.TopDialog = null;

            EventRouter.Instance.remove("SkipDialogs", skipDialogs);
            EventRouter.Instance.remove("EndingConversationCampaign", skipDialogs);

            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
