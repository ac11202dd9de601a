/*
 * A user record that a data-bound screen can edit, validate and roll back. Each setter raises
 * PropertyChanged only when the value really changes, and NotifyPropertyChanged sets HasChanges
 * only while a handler is attached. The indexer checks either one named property or, given null or
 * an empty name, every rule at once, and Error returns that combined text. BeginEdit copies the
 * backing fields into a spare User so that CancelEdit can restore them. NoBeginChangesExist and
 * DeletedChanged compare against that copy and answer only while an edit is open.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A user who may log in when the login module is on. User 1 is built in.
    /// </summary>
    public class User : INotifyPropertyChanged, IDataErrorInfo, IEditableObject
    {
        /// <summary>
        /// Every text field starts as an empty string rather than null, so a new user reads as
        /// blank and fails the required checks until it is filled in.
        /// </summary>
        public User()
        {
            emailValue = String.Empty;
            firstNameValue = String.Empty;
            lastNameValue = String.Empty;
            passwordValue = String.Empty;
            passwordHintValue = String.Empty;
        }

        public int UserID { get; set; }

        private string emailValue;
        [MaxLength(60)]
        public string Email
        {
            get { return emailValue; }
            set
            {
                // An equal value is ignored, so assigning the same text raises no event and leaves
                // HasChanges as it was; the other setters below follow the same pattern.
                if (value != emailValue)
                {
                    emailValue = value;
                    NotifyPropertyChanged("Email");
                }
            }
        }

        private string firstNameValue;
        [MaxLength(20)]
        public string FirstName
        {
            get { return firstNameValue; }
            set
            {
                if (value != firstNameValue)
                {
                    firstNameValue = value;
                    NotifyPropertyChanged("FirstName");
                }
            }
        }

        private string lastNameValue;
        [MaxLength(20)]
        public string LastName
        {
            get { return lastNameValue; }
            set
            {
                if (value != lastNameValue)
                {
                    lastNameValue = value;
                    NotifyPropertyChanged("LastName");
                }
            }
        }

        private string passwordValue;
        public string Password
        {
            get { return passwordValue; }
            set
            {
                if (value != passwordValue)
                {
                    passwordValue = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        private string passwordHintValue;
        [MaxLength(20)]
        public string PasswordHint
        {
            get { return passwordHintValue; }
            set
            {
                if (value != passwordHintValue)
                {
                    passwordHintValue = value;
                    NotifyPropertyChanged("PasswordHint");
                }
            }
        }

        /// <summary>
        /// Defaults to false, so a new user is live until the flag is set.
        /// </summary>
        private bool isDeletedValue;
        public bool IsDeleted
        {
            get { return isDeletedValue; }
            set
            {
                if (value != isDeletedValue)
                {
                    isDeletedValue = value;
                    NotifyPropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// Not stored; the indexer checks it only while ValidateConfirm is true.
        /// </summary>
        [NotMapped]
        public string ConfirmPassword { get; set; }

        [NotMapped]
        public string FullName
        {
            // Trim drops the joining space when one part is empty, e.g. FirstName "Ann" and
            // LastName "" give "Ann"; it raises no change event of its own.
            get { return (FirstName + " " + LastName).Trim(); }
        }

        /// <summary>
        /// Turns on the check that ConfirmPassword matches Password.
        /// </summary>
        [NotMapped]
        public bool ValidateConfirm { get; set; }

        /// <summary>
        /// Set to true by NotifyPropertyChanged, and never set back to false in this class.
        /// </summary>
        [NotMapped]
        public bool HasChanges { get; set; }

        #region IDataErrorInfo
        /// <summary>
        /// Passing null runs every rule, so this is the whole record's error text.
        /// </summary>
        public string Error { get { return this[null]; } }

        public string this[string propertyName]
        {
            get
            {
                string result = String.Empty;
                // A null name becomes empty, which every check below treats as "all properties".
                propertyName = propertyName ?? String.Empty;

                if ((propertyName == String.Empty || propertyName == "FirstName") && String.IsNullOrWhiteSpace(FirstName))
                    result += "First Name required." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "LastName") && String.IsNullOrWhiteSpace(LastName))
                    result += "Last Name required." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "Email") && String.IsNullOrWhiteSpace(Email))
                    result += "Email required." + Environment.NewLine;
                // Only null or empty fails here, so a password made only of spaces passes, while
                // the name fields need a non-whitespace character.
                if ((propertyName == String.Empty || propertyName == "Password") && String.IsNullOrEmpty(Password))
                    result += "Password required." + Environment.NewLine;
                // A plain string comparison, so case and spaces count; while ValidateConfirm is
                // false a mismatch is never reported.
                if ((propertyName == String.Empty || propertyName == "ConfirmPassword") && ValidateConfirm && ConfirmPassword != Password)
                    result += "Passwords do not match." + Environment.NewLine;
                if ((propertyName == String.Empty || propertyName == "PasswordHint") && String.IsNullOrWhiteSpace(PasswordHint))
                    result += "Password Hint required." + Environment.NewLine;

                // Strips the newline left after the last message, e.g. empty FirstName and Email
                // give "First Name required." and "Email required." on two lines; a valid record
                // gives an empty string.
                return result.TrimEnd(new char[] { '\r', '\n' });
            }
        }
        #endregion

        #region IEditableObject
        /// <summary>
        /// The snapshot taken by BeginEdit; it stays set after the edit ends.
        /// </summary>
        private User backupData;
        /// <summary>
        /// True from BeginEdit until EndEdit or CancelEdit.
        /// </summary>
        private bool inTxn;

        /// <summary>
        /// Keeps a copy of the values as they were when the edit began.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            // A second BeginEdit during an open edit keeps the first snapshot, so a cancel goes
            // back to where the first one began.
            if (!inTxn)
            {
                // The copy's fields are written directly, bypassing its setters, so taking the
                // snapshot raises no events.
                backupData = new User();
                    backupData.emailValue = emailValue;
                    backupData.firstNameValue = firstNameValue;
                    backupData.lastNameValue = lastNameValue;
                    backupData.passwordValue = passwordValue;
                    backupData.passwordHintValue = passwordHintValue;
                    backupData.isDeletedValue = isDeletedValue;
                inTxn = true;
            }
        }

        void IEditableObject.CancelEdit()
        {
            if (inTxn)
            {
                    // Fields are restored directly, so no PropertyChanged is raised; bound views
                    // are not told, and HasChanges keeps its value.
                    emailValue = backupData.emailValue;
                    firstNameValue = backupData.firstNameValue;
                    lastNameValue = backupData.lastNameValue;
                    passwordValue = backupData.passwordValue;
                    passwordHintValue = backupData.passwordHintValue;
                    isDeletedValue = backupData.isDeletedValue;
                inTxn = false;
            }
        }

        void IEditableObject.EndEdit()
        {
            // Keeps the current values and only closes the edit, after which the two comparison
            // methods return false.
            inTxn = false;
        }

        /// <summary>
        /// True when the edit in progress has changed nothing since it began.
        /// </summary>
        public bool NoBeginChangesExist()
        {
            // Outside an edit this returns false, meaning "not known to be unchanged" rather than
            // "changed".
            if (!inTxn || backupData == null)
                return false;
            return Object.Equals(emailValue, backupData.emailValue) &&
                   Object.Equals(firstNameValue, backupData.firstNameValue) &&
                   Object.Equals(lastNameValue, backupData.lastNameValue) &&
                   Object.Equals(passwordValue, backupData.passwordValue) &&
                   Object.Equals(passwordHintValue, backupData.passwordHintValue) &&
                   Object.Equals(isDeletedValue, backupData.isDeletedValue);
        }

        /// <summary>
        /// True when isDeleted differs from the deleted flag the edit began with.
        /// </summary>
        public bool DeletedChanged(bool isDeleted)
        {
            // Compares only against the snapshot's flag, not the current one, and is false
            // whenever no edit is open.
            return inTxn && backupData != null && backupData.isDeletedValue != isDeleted;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// As in Pallet, a change marks the record changed only while someone is subscribed, so
        /// loading it does not.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            // HasChanges is set before the event fires, so handlers already see it as true.
            if (PropertyChanged != null)
            {
                HasChanges = true;
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
