/*
 * Removes a processed message from the mailbox through the session's MoveMesage call; no per-file
 * work is done.
 */
using System;
using MailAttachmentDownloader.Properties;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class DeleteEmailAction : DownloadAction
    {
        public DeleteEmailAction()
          : base(DownloadActionType.DELETE_EMAIL)
        {}

      /// <summary>
      /// Keeps the base behaviour: nothing happens per saved file and true is returned.
      /// </summary>
      public override bool executeDownloadAction(Base session, string filename, string name, string messageid,
                                                 string partNum, BaseState baseState, TransientState tState)
      {
        return base.executeDownloadAction(session, filename, name, messageid, partNum, baseState, tState);
      }

      /// <summary>
      /// Deletes the message once it is processed; an error action deletes a failed one too.
      /// </summary>
      public override bool executeMessageProcessCompleteAction(Base session, BaseState state, TransientState tState, string messageId, Exception messageProcessingException)
        {
            if (messageProcessingException == null || IsErrorAction)
            {
                // No folder or folder id is given, and the flag is true, where MoveEmailAction
                // passes the negation of LeaveACopyOfTheOriginalEmail, so no copy of the original
                // is kept.
                session.MoveMesage(session, state, tState, messageId, null, true, null);
            }
            return true;
        }

        public override string GetDisplayString()
        {
            return Language.DeleteEmail;
        }
    }
}
