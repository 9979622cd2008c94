/*
 * Base of every rule action: each action carries a type, a list of child actions and an
 * IsErrorAction flag. The processing code calls executeDownloadAction per saved file and
 * executeMessageProcessCompleteAction once the message is done; here both do nothing and return
 * true. Subclasses pass work on through RunSubActions, or through RunAllRules to every rule of the
 * session.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public abstract class DownloadAction
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(DownloadAction));

        private List<DownloadAction> m_actionsList = new List<DownloadAction>();
        private readonly DownloadActionType m_actionType;

        /// <summary>
        /// Marks actions that should act even when processing the message threw; the
        /// message-complete steps of the move, delete, mark-as-read and collate actions check it.
        /// </summary>
        public bool IsErrorAction;

        protected DownloadAction(DownloadActionType actionType)
        {
            m_actionType = actionType;
        }

        public List<DownloadAction> SubActions
        {
            get
            {
                // A setter given null, or a deserialized object without the list, still yields an
                // empty list, so SubActions never returns null.
                if (m_actionsList == null)
                {
                    m_actionsList = new List<DownloadAction>();
                }

                return m_actionsList;
            }
            set { m_actionsList = value; }
        }

        public DownloadActionType getDownloadActionType()
        {
            return m_actionType;
        }

        public virtual bool executeDownloadAction(Base session, string filename, string name,
            string messageid,
            string partNum, BaseState baseState, TransientState tState)
        {
            return true;
        }

        public virtual bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState,
            string messageId, Exception messageProcessingException)
        {
            return true;
        }

        public virtual bool CanHaveChildren()
        {
            return false;
        }

        public void RunAllRules(Base session, string saveFilename, string name, string messageid, string partNum,
            BaseState baseState,
            TransientState tState)
        {
            // Each rule runs its per-file step and then its completion step straight away, with no
            // exception passed, so the rule's message-level actions run here too.
            foreach (var downloadRule in session.Rules)
            {
                downloadRule.executeDownloadAction(session, saveFilename, name, messageid, partNum, baseState, tState);
                downloadRule.executeMessageProcessCompleteAction(session, baseState, tState, messageid, null);
            }
        }

        public void RunSubActions(Base session, string saveFilename, string name, string messageid, string partNum, BaseState baseState, TransientState tState)
        {
            // The results of child actions are ignored, so one returning false does not stop the
            // rest. Each child's message-complete step runs when the message is done.
            foreach (var itemDownloadAction in SubActions)
            {
                itemDownloadAction.executeDownloadAction(session, saveFilename, name, messageid, partNum, baseState, tState);
                tState.AddAppliedAction(itemDownloadAction);
            }
        }

        public abstract string GetDisplayString();
    }
}
