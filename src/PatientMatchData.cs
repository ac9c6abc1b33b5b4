/*
 * Holds cleaned-up patient identity fields and decides whether two records describe the same
 * patient. The constructor strips non-alphanumeric characters from each text field, and passes the
 * Medicare number through MedicareCard first. The object overload, the hash and the operators all
 * route to the typed Equals.
 */
using System;


using APS.Utilities;

namespace ImportAndMergeFendavexDatabases {
    public class PatientMatchData: IEquatable<PatientMatchData> {

        public readonly string Surname;
        public readonly string Firstname;
        public readonly DateTime DOB;
        public readonly string MedicareCard;
        public readonly string DVACard;

        public static PatientMatchData Blank
        {
            get { return new PatientMatchData(string.Empty, string.Empty, DateTime.MinValue, string.Empty, string.Empty ); }
        }

        public PatientMatchData(string surname, string firstname, DateTime dob, string medicareCard, string dvaCard) {
            // Null inputs become empty strings before stripping, so every text field is non-null
            // and GetHashCode can call methods on them.
            this.Surname = (surname ?? string.Empty).RemoveNonAlphaNumericCharacters();
            this.Firstname = (firstname ?? string.Empty).RemoveNonAlphaNumericCharacters();
            this.DOB = dob ;
            this.MedicareCard = new APS.Objects.MedicareCard( medicareCard ?? string.Empty).ToString().RemoveNonAlphaNumericCharacters();
            this.DVACard = (dvaCard ?? string.Empty).RemoveNonAlphaNumericCharacters();
        }
        public bool Equals(PatientMatchData other) {
            if (object.ReferenceEquals(other, null)) return false;

            // Only the date part of DOB counts, so two times on the same day match. Names must
            // match exactly, and one shared card number of either kind is enough.
            return (DOB.Date == other.DOB.Date
                && this.Surname == other.Surname
                && this.Firstname == other.Firstname
                && (this.MedicareCard == other.MedicareCard || this.DVACard == other.DVACard)
            );
        }

        public override bool Equals(object obj) {
            PatientMatchData other = obj as PatientMatchData;
            if (object.ReferenceEquals(other, null))
                return false;
            return Equals(other);
        }

        public override int GetHashCode() {
            // Card numbers are left out because equal records may differ in one card. Every field
            // used here must match under Equals, so equal records get the same hash.
            return Surname.GetHashCode() ^ Firstname.GetHashCode() ^ DOB.Date.GetHashCode();
        }

        public static bool operator ==(PatientMatchData a, PatientMatchData b) {
            // Two null references are equal here, while a single null is not.
            if (object.ReferenceEquals(a, b))  return true;
            if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(PatientMatchData a, PatientMatchData b) {
            return !(a == b);
        }

    }
}
