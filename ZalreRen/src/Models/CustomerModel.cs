/*
 * Holds the profile fields the pages bind to, with backing fields for those that notify. Setters
 * compare before assigning, so writing the same value raises nothing. The three family counts also
 * announce NumberOfMembers, which is computed and has no setter of its own.
 */
using ZalreRen.ViewModels;

namespace ZalreRen.Models
{
    /// <summary>
    /// The signed-in customer as the profile and poll pages show it. HomeViewModel copies new
    /// values into the bound instance and the poll commands count family members up and down, so
    /// the shown fields raise PropertyChanged when they really change.
    /// </summary>
    public class CustomerModel : BaseViewModel
    {
        private string _name;
        private string _surnames;
        private string _email;
        private string _changeRequestEmail;
        private string _mobilePhone;
        private string _fixedPhone;
        private string _documentId;
        /// <summary>
        /// Backing fields exist only for the notifying properties.
        /// </summary>
        private long _birthDate;
        private int _numberOfAdultChildren;
        private int _numberOfChildren;
        private int _numberOfBabies;

        /// <summary>
        /// Id and the other auto-properties do not notify. A binding shows their value only as it
        /// was when the binding last read it.
        /// </summary>
        public string Id { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                // The comparison stops a reload with unchanged data from raising PropertyChanged.
                // String inequality here is ordinal and compares by value.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Surnames
        {
            get { return _surnames; }
            set
            {
                if (_surnames != value)
                {
                    _surnames = value;
                    OnPropertyChanged(nameof(Surnames));
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        /// <summary>
        /// The address typed on the profile form to ask for an email change; Email is not
        /// touched by it.
        /// </summary>
        public string ChangeRequestEmail
        {
            get { return _changeRequestEmail; }
            set
            {
                if (_changeRequestEmail != value)
                {
                    _changeRequestEmail = value;
                    OnPropertyChanged(nameof(ChangeRequestEmail));
                }
            }
        }

        public string MobilePhone
        {
            get { return _mobilePhone; }
            set
            {
                if (_mobilePhone != value)
                {
                    _mobilePhone = value;
                    OnPropertyChanged(nameof(MobilePhone));
                }
            }
        }

        public string FixedPhone
        {
            get { return _fixedPhone; }
            set
            {
                if (_fixedPhone != value)
                {
                    _fixedPhone = value;
                    OnPropertyChanged(nameof(FixedPhone));
                }
            }
        }

        public string DocumentId
        {
            get { return _documentId; }
            set
            {
                if (_documentId != value)
                {
                    _documentId = value;
                    OnPropertyChanged(nameof(DocumentId));
                }
            }
        }

        /// <summary>
        /// Gender is sent from here on save, but as a plain property it raises no change notice.
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// Unix time in milliseconds, 0 when unknown; LongToDateConverter shows it as a date.
        /// </summary>
        public long BirthDate
        {
            get { return _birthDate; }
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }

        /// <summary>
        /// PhotoSrc, Rgpd and the favorite ids are copied in from the service but never sent back
        /// from here. Saves take them from the stored customer instead.
        /// </summary>
        public string PhotoSrc { get; set; }

        public bool Rgpd { get; set; }

        public string FavoriteDealerId { get; set; }

        public string FavoriteVehicleId { get; set; }

        /// <summary>
        /// The counts are not bounded here. CustomerViewModel's decrement commands keep them from
        /// going below zero.
        /// </summary>
        public int NumberOfAdultChildren
        {
            get { return _numberOfAdultChildren; }
            set
            {
                if (_numberOfAdultChildren != value)
                {
                    _numberOfAdultChildren = value;
                    OnPropertyChanged(nameof(NumberOfAdultChildren));
                    // NumberOfMembers has no backing field, so each count setter must raise it
                    // too, or the shown total would go stale. Example: adult children 1, children
                    // 2 and babies 0 give 3; adding one baby raises NumberOfBabies and
                    // NumberOfMembers, which becomes 4.
                    OnPropertyChanged(nameof(NumberOfMembers));
                }
            }
        }

        public int NumberOfChildren
        {
            get { return _numberOfChildren; }
            set
            {
                if (_numberOfChildren != value)
                {
                    _numberOfChildren = value;
                    OnPropertyChanged(nameof(NumberOfChildren));
                    OnPropertyChanged(nameof(NumberOfMembers));
                }
            }
        }

        public int NumberOfBabies
        {
            get { return _numberOfBabies; }
            set
            {
                if (_numberOfBabies != value)
                {
                    _numberOfBabies = value;
                    OnPropertyChanged(nameof(NumberOfBabies));
                    OnPropertyChanged(nameof(NumberOfMembers));
                }
            }
        }

        /// <summary>
        /// Everyone counted in the family poll: adult children, children and babies.
        /// </summary>
        public int NumberOfMembers => NumberOfAdultChildren + NumberOfChildren + NumberOfBabies;

        /// <summary>
        /// A plain reference. CustomerViewModel creates it once and writes only its Address line,
        /// so it must not be null when a customer is mapped.
        /// </summary>
        public AddressModel Address { get; set; }
    }
}
