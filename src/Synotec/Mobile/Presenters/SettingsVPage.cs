/*
 * Holds a settings screen's controls as fields of this VPage subclass: labels, two password boxes,
 * check boxes, pickers, text boxes and buttons. Each field starts as a fresh instance when the
 * page is constructed. Each control is exposed through a property that returns or replaces its
 * backing field, so outside code both reads and swaps the controls, and the class itself runs no
 * other logic. TxtFirstName and TxtLastName are read-only aliases onto the same fields as
 * FirstName and LastName. TxtEmail is a separate control from the Email label.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    public class SettingsVPage : VPage
    {
        /// <summary>
        /// C# runs these field initializers before the VPage constructor body, so each control
        /// already exists by the time base construction runs. Getters can only return null if a
        /// setter was given null.
        /// </summary>
        VLabel yourDetailsHeader = new VLabel();
        
        VLabel companyLabel = new VLabel();
        
        VLabel company = new VLabel();
        
        VLabel firstNameLabel = new VLabel();
        
        VLabel firstName = new VLabel();
        
        VLabel lastNameLabel = new VLabel();
        
        VLabel lastName = new VLabel();
        
        VLabel emailLabel = new VLabel();
        
        /// <summary>
        /// A read-only VLabel, separate from the txtEmail text box declared further down. Changing
        /// one does not touch the other.
        /// </summary>
        VLabel email = new VLabel();
        
        VLabel newPasswordLabel = new VLabel();
        
        /// <summary>
        /// newPassword and confirmPassword are two independent VPasswordBox instances. This class
        /// only stores them and never reads or compares what they hold.
        /// </summary>
        VPasswordBox newPassword = new VPasswordBox();
        
        VLabel confirmPasswordLabel = new VLabel();
        
        VPasswordBox confirmPassword = new VPasswordBox();
        
        /// <summary>
        /// Of the four buttons, only changePasswordBtn's property lacks the IgnoreEvents attribute
        /// that ForceSyncBtn, LogOutBtn and AppRecordingBtn carry.
        /// </summary>
        VButton changePasswordBtn = new VButton();
        
        VLabel optionsHeader = new VLabel();
        
        VLabel showScrollbarsLabel = new VLabel();
        
        VCheckBox showScrollbars = new VCheckBox();
        
        VLabel rememberAnswersLabel = new VLabel();
        
        VCheckBox rememberAnswers = new VCheckBox();
        
        VLabel languagePickerLabel = new VLabel();
        
        VPicker languagePicker = new VPicker();
        
        /// <summary>
        /// A VLabel, so upload status is shown as text rather than entered.
        /// </summary>
        VLabel uploadStatus = new VLabel();
        
        VButton forceSyncBtn = new VButton();
        
        VButton logOutBtn = new VButton();
        
        VLabel appVersionLabel = new VLabel();
        
        /// <summary>
        /// appRecordingName is the only VTextBox among the option controls. It sits beside
        /// appRecordingBtn, and the class keeps no link between the two objects.
        /// </summary>
        VTextBox appRecordingName = new VTextBox();
        
        VButton appRecordingBtn = new VButton();

        /// <summary>
        /// The user's details as the profile edits them: email, group, area, job and the secret
        /// answer.
        /// </summary>
        VTextBox txtEmail = new VTextBox();

        /// <summary>
        /// These three pickers are separate from languagePicker and start as new, empty-constructed
        /// VPicker instances.
        /// </summary>
        VPicker cbGroup = new VPicker();

        VPicker cbArea = new VPicker();

        VPicker cbJobDesc = new VPicker();

        VTextBox txtSecretAns = new VTextBox();
        
        /// <summary>
        /// Every property below follows this shape. The getter returns the current field, and the
        /// setter swaps in the given object without a null check. A caller that grabbed the old
        /// control before a swap keeps that old instance, while later reads return the new one.
        /// </summary>
        public VLabel YourDetailsHeader
        {
            get
            {
                return yourDetailsHeader;
            }

            set
            {
                yourDetailsHeader = value;
            }
        }

        public VLabel CompanyLabel
        {
            get
            {
                return companyLabel;
            }

            set
            {
                companyLabel = value;
            }
        }

        public VLabel Company
        {
            get
            {
                return company;
            }

            set
            {
                company = value;
            }
        }

        public VLabel FirstNameLabel
        {
            get
            {
                return firstNameLabel;
            }

            set
            {
                firstNameLabel = value;
            }
        }

        public VLabel FirstName
        {
            get
            {
                return firstName;
            }

            set
            {
                firstName = value;
            }
        }

        public VLabel LastNameLabel
        {
            get
            {
                return lastNameLabel;
            }

            set
            {
                lastNameLabel = value;
            }
        }

        public VLabel LastName
        {
            get
            {
                return lastName;
            }

            set
            {
                lastName = value;
            }
        }

        public VLabel EmailLabel
        {
            get
            {
                return emailLabel;
            }

            set
            {
                emailLabel = value;
            }
        }

        public VLabel Email
        {
            get
            {
                return email;
            }

            set
            {
                email = value;
            }
        }

        public VLabel NewPasswordLabel
        {
            get
            {
                return newPasswordLabel;
            }

            set
            {
                newPasswordLabel = value;
            }
        }

        /// <summary>
        /// Exposed as VPasswordBox rather than VTextBox, unlike every other input here apart from
        /// ConfirmPassword.
        /// </summary>
        public VPasswordBox NewPassword
        {
            get
            {
                return newPassword;
            }

            set
            {
                newPassword = value;
            }
        }

        public VLabel ConfirmPasswordLabel
        {
            get
            {
                return confirmPasswordLabel;
            }

            set
            {
                confirmPasswordLabel = value;
            }
        }

        public VPasswordBox ConfirmPassword
        {
            get
            {
                return confirmPassword;
            }

            set
            {
                confirmPassword = value;
            }
        }

        public VButton ChangePasswordBtn
        {
            get
            {
                return changePasswordBtn;
            }

            set
            {
                changePasswordBtn = value;
            }
        }

        public VLabel OptionsHeader
        {
            get
            {
                return optionsHeader;
            }

            set
            {
                optionsHeader = value;
            }
        }

        public VLabel ShowScrollbarsLabel
        {
            get
            {
                return showScrollbarsLabel;
            }

            set
            {
                showScrollbarsLabel = value;
            }
        }

        public VCheckBox ShowScrollbars
        {
            get
            {
                return showScrollbars;
            }

            set
            {
                showScrollbars = value;
            }
        }

        public VLabel RememberAnswersLabel
        {
            get
            {
                return rememberAnswersLabel;
            }

            set
            {
                rememberAnswersLabel = value;
            }
        }

        public VCheckBox RememberAnswers
        {
            get
            {
                return rememberAnswers;
            }

            set
            {
                rememberAnswers = value;
            }
        }

        public VLabel LanguagePickerLabel
        {
            get
            {
                return languagePickerLabel;
            }

            set
            {
                languagePickerLabel = value;
            }
        }

        public VPicker LanguagePicker
        {
            get
            {
                return languagePicker;
            }

            set
            {
                languagePicker = value;
            }
        }

        public VLabel UploadStatus
        {
            get
            {
                return uploadStatus;
            }

            set
            {
                uploadStatus = value;
            }
        }

        /// <summary>
        /// IgnoreEvents is applied to exactly three properties: ForceSyncBtn, LogOutBtn and
        /// AppRecordingBtn. Any new button meant to be treated the same way needs the attribute
        /// added too.
        /// </summary>
        [IgnoreEvents]
        public VButton ForceSyncBtn
        {
            get
            {
                return forceSyncBtn;
            }

            set
            {
                forceSyncBtn = value;
            }
        }

        [IgnoreEvents]
        public VButton LogOutBtn
        {
            get
            {
                return logOutBtn;
            }

            set
            {
                logOutBtn = value;
            }
        }

        public VLabel AppVersionLabel
        {
            get
            {
                return appVersionLabel;
            }

            set
            {
                appVersionLabel = value;
            }
        }

        public VTextBox AppRecordingName
        {
            get
            {
                return appRecordingName;
            }

            set
            {
                appRecordingName = value;
            }
        }

        [IgnoreEvents]
        public VButton AppRecordingBtn
        {
            get
            {
                return appRecordingBtn;
            }

            set
            {
                appRecordingBtn = value;
            }
        }

        /// <summary>
        /// The first and last name as the profile compares them: the labels above.
        /// </summary>
        public VLabel TxtFirstName => firstName;

        /// <summary>
        /// An expression-bodied getter that reads the lastName field on each call, with no setter.
        /// After the LastName setter replaces the label, TxtLastName returns the replacement as
        /// well. Both aliases are typed VLabel, not VTextBox.
        /// </summary>
        public VLabel TxtLastName => lastName;

        /// <summary>
        /// Backs a different object from the Email property. Assigning a new control here leaves
        /// the Email label unchanged, and the reverse is also true.
        /// </summary>
        public VTextBox TxtEmail
        {
            get
            {
                return txtEmail;
            }

            set
            {
                txtEmail = value;
            }
        }

        /// <summary>
        /// cbGroup, cbArea and cbJobDesc each have their own setter, so they can be replaced one at
        /// a time. Nothing in this class ties their selections together.
        /// </summary>
        public VPicker CbGroup
        {
            get
            {
                return cbGroup;
            }

            set
            {
                cbGroup = value;
            }
        }

        public VPicker CbArea
        {
            get
            {
                return cbArea;
            }

            set
            {
                cbArea = value;
            }
        }

        public VPicker CbJobDesc
        {
            get
            {
                return cbJobDesc;
            }

            set
            {
                cbJobDesc = value;
            }
        }

        /// <summary>
        /// The last of the profile controls. Like the others, it is stored and handed out as is,
        /// and the class never reads its text.
        /// </summary>
        public VTextBox TxtSecretAns
        {
            get
            {
                return txtSecretAns;
            }

            set
            {
                txtSecretAns = value;
            }
        }
    }
}
