/*
 * Stores an amount as a mantissa plus a base-1000 exponent: each unit step multiplies by 1000, and
 * units are named with letters (1 = A, 26 = Z, 27 = AA). Every constructor ends in SetMoney, which
 * keeps the mantissa's absolute value below 1000 by moving factors of 1000 into or out of the
 * unit. Addition and subtraction first bring both operands to the larger unit. Multiplication and
 * division add or subtract units. Each builds a new normalised value. Comparisons normalise copies
 * first, and ToString normalises the instance itself. Strings such as "12.5 B" convert implicitly
 * by splitting on a space and parsing the letters.
 */
using UnityEngine;

namespace Lanvabex
{
    [System.Serializable]
    public struct Money : System.IEquatable<Money>
    {
        /// <summary>
        /// Mantissa. After SetMoney its absolute value is below 1000, and it is at least 1 whenever
        /// unit is above 0.
        /// </summary>
        [SerializeField]
        private double value;
        /// <summary>
        /// Base-1000 exponent, so the amount is value × 1000^unit. Because it is unsigned, there is
        /// no unit below 0.
        /// </summary>
        [SerializeField]
        private uint unit;

        /// <summary>
        /// Letters per digit of a unit name. GetUnitString and GetUnitFromString treat names as
        /// bijective base 26 with A = 1.
        /// </summary>
        private const int AlphabetNumber = 26;
        /// <summary>
        /// Factor between neighbouring units. For example, 1500 normalises to value 1.5 at unit 1
        /// ("A").
        /// </summary>
        private const int UnitRate = 1000;

        /* 초기화 */
        public Money(double value)
        {
            this.value = value;
            this.unit = 0;

            SetMoney();
        }

        /// <summary>
        /// The unit is an exponent of 1000, so (2.5, 2) means 2,500,000. SetMoney then
        /// renormalises, so (2500, 0) becomes (2.5, 1).
        /// </summary>
        public Money(double value, uint unit)
        {
            this.unit = unit;
            this.value = value;

            SetMoney();
        }

        /// <summary>
        /// The letters are parsed into a unit, so (3, "B") means 3 × 1000^2.
        /// </summary>
        public Money(double value, string unitString)
        {
            this.value = value;
            this.unit = GetUnitFromString(unitString);

            SetMoney();
        }

        /// <summary>
        /// Zero always has unit 0. Small amounts are only shifted down while unit &gt; 0, so
        /// fractions at unit 0 stay as they are and unit never goes below 0. An infinite value,
        /// as from a zero divisor, stays as it is.
        /// </summary>
        private void SetMoney()
        {
            if (value == 0)
            {
                unit = 0;
                return;
            }

            // Shifts small mantissas down, so 0.5 at unit 2 becomes 500 at unit 1.
            while(System.Math.Abs(value) < 1)
            {
                if (unit == 0)
                    return;

                value *= UnitRate;
                unit -= 1;
            }

            // Shifts large mantissas up, so 1,234,567 at unit 0 becomes 1234.567 at unit 1 and
            // then 1.234567 at unit 2.
            while (System.Math.Abs(value) >= UnitRate && !double.IsInfinity(value))
            {
                value /= UnitRate;
                unit += 1;
            }
        }

        #region Get Others

        /// <summary> 숫자 값 반환 </summary>
        public string GetValue()
        {
            return GetValue("0.00");
        }

        /// <summary> 숫자 값 반환 </summary>
        public string GetValue(string format)
        {
            // At unit 0 the format is ignored and the value prints with no decimals, so 12.7 shows
            // as "13".
            return value.ToString(unit == 0 ? "0" : format);
        }

        /// <summary> 8, 26, 27 => "H", "Z", "AA" 단위 문자열 반환 </summary>
        public string GetUnit()
        {
            return GetUnitString(unit);
        }

        /// <summary>
        /// The last letter is (unit − 1) mod 26 counted from 'A' (65), and the prefix is the same
        /// conversion of (unit − 1) / 26. For unit 28: 27 % 26 = 1 gives 'B', and 27 / 26 = 1 gives
        /// the prefix 'A', so the result is "AB".
        /// </summary>
        private static string GetUnitString(uint unit)
        {
            if (unit == 0)
                return string.Empty;

            string str = string.Empty;
            str = (char)((unit - 1) % AlphabetNumber + 65) + str;
            if ((unit - 1) / AlphabetNumber > 0)
                str = GetUnitString((unit - 1) / AlphabetNumber) + str;

            return str;
        }

        /// <summary>
        /// Inverse of GetUnitString. Each character counts as (char − 64) times 26 raised to its
        /// place from the right, so "AB" is 1 × 26 + 2 = 28, and an empty string gives 0.
        /// </summary>
        private static uint GetUnitFromString(string unitString)
        {
            uint unit = 0;
            char[] chars = unitString.ToCharArray();

            for(int i = 0; i < chars.Length; ++i)
            {
                unit += (chars[i] - 64u) * (uint)(int)Mathf.Pow(AlphabetNumber, chars.Length - i - 1);
            }

            return unit;
        }
        #endregion

        /// <summary> int형으로 변환, int형 범위를 벗어날 경우 .valid가 false리턴 </summary>
        public MoneyToInt32 ToInt32()
        {
            // The range test compares against the bound turned into Money through the implicit
            // double conversion. In range, the mantissa is scaled back by 1000^unit and truncated.
            if (this > int.MaxValue || this < int.MinValue)
                return new MoneyToInt32(false, 0);
            else return new MoneyToInt32(true, (int)(value * Mathf.Pow(UnitRate, unit)));
        }

        /// <summary> long형으로 변환, long형 범위를 벗어날 경우 .valid가 false리턴 </summary>
        public MoneyToInt64 ToInt64()
        {
            if (this > long.MaxValue || this < long.MinValue)
                return new MoneyToInt64(false, 0);
            else return new MoneyToInt64(true, (long)(value * System.Math.Pow(UnitRate, unit)));
        }

        /// <summary>
        /// Result of ToInt32. When the amount is out of range, valid is false and value is 0.
        /// </summary>
        public struct MoneyToInt32
        {
            public bool valid;
            public int value;

            public MoneyToInt32(bool valid, int value)
            {
                this.valid = valid;
                this.value = value;
            }
        }
        public struct MoneyToInt64
        {
            public bool valid;
            public long value;

            public MoneyToInt64(bool valid, long value)
            {
                this.valid = valid;
                this.value = value;
            }
        }

        #region Operator & Implicit

        /// <summary>
        /// Mantissas multiply and units add, so 2 A × 3 B gives 6 at unit 3, i.e. 2000 × 3,000,000
        /// = 6,000,000,000.
        /// </summary>
        public static Money operator *(Money m1, Money m2)
        {
            return new Money(m1.value * m2.value, m1.unit + m2.unit);
        }

        /// <summary>
        /// When the divisor has the larger unit, the quotient is scaled by 0.001 per unit of
        /// difference and placed at unit 0, keeping unit unsigned. For example, 5 A / 2 B = 2.5 ×
        /// 0.001 = 0.0025.
        /// </summary>
        public static Money operator /(Money m1, Money m2)
        {
            if (m1.unit < m2.unit)
                return new Money((m1.value / m2.value) * Mathf.Pow(0.001f, m2.unit - m1.unit), 0);
            else
                return new Money(m1.value / m2.value, m1.unit - m2.unit);
        }

        /// <summary>
        /// Both operands are rescaled to the larger unit u before adding. For 5 B + 300 A: u = 2,
        /// 300 × 0.001 = 0.3, so the sum is 5.3 B.
        /// </summary>
        public static Money operator +(Money m1, Money m2)
        {
            uint u = (uint)Mathf.Max(m1.unit, m2.unit);

            return new Money
                (m1.value * Mathf.Pow(0.001f, u - m1.unit) + m2.value * Mathf.Pow(0.001f, u - m2.unit), u);
        }

        /// <summary>
        /// Uses the same alignment as +. A result below 1 moves down a unit in SetMoney, and a
        /// negative result keeps its sign in value.
        /// </summary>
        public static Money operator -(Money m1, Money m2)
        {
            uint u = (uint)Mathf.Max(m1.unit, m2.unit);

            return new Money
                (m1.value * Mathf.Pow(0.001f, u - m1.unit) - m2.value * Mathf.Pow(0.001f, u - m2.unit), u);
        }

        /// <summary>
        /// Compares normalised copies by value plus unit × 1000, where the unit term takes the sign
        /// of value. For example, 2 B scores 2002 and 999 at unit 0 scores 999.
        /// </summary>
        public static bool operator >(Money m1, Money m2)
        {
            m1.SetMoney();
            m2.SetMoney();

            return (m1.value + m1.unit * 1000 * (m1.value < 0 ? -1 : 1))
                     > (m2.value + m2.unit * 1000 * (m2.value < 0 ? -1 : 1));
        }

        public static bool operator <(Money m1, Money m2)
        {
            m1.SetMoney();
            m2.SetMoney();

            return (m1.value + m1.unit * 1000 * (m1.value < 0 ? -1 : 1))
                     < (m2.value + m2.unit * 1000 * (m2.value < 0 ? -1 : 1));
        }

        /// <summary>
        /// Reuses &gt; together with ==, which compares the stored fields without normalising.
        /// </summary>
        public static bool operator >=(Money m1, Money m2)
        {
            return m1 > m2 || m1 == m2;
        }

        public static bool operator <=(Money m1, Money m2)
        {
            return m1 < m2 || m1 == m2;
        }

        /// <summary>
        /// Compares stored value and unit exactly, the same test Equals uses.
        /// </summary>
        public static bool operator !=(Money m1, Money m2)
        {
            return m1.value != m2.value || !(m1.unit == m2.unit);
        }

        public static bool operator ==(Money m1, Money m2)
        {
            return m1.value == m2.value && m1.unit == m2.unit;
        }

        /// <summary>
        /// Lets plain numbers act as Money, as in the field initialisers in TreeManager.
        /// </summary>
        public static implicit operator Money(double value)
        {
            return new Money(value);
        }

        /// <summary> 유닛 단위 표시숫자 -> 수치 표시 숫자 </summary>
        public static explicit operator double(Money money)
        {
            // Expands back to a plain number, so 1.5 at unit 1 gives 1500. A large unit makes
            // Math.Pow, and so the result, infinite.
            return money.value * System.Math.Pow(UnitRate, money.unit);
        }

        public static implicit operator Money(string value)
        {
            // "12" is read at unit 0, and "12 B" is read as 12 with unit "B". Any exception from
            // parsing gives the default Money, which is 0 at unit 0.
            string[] s = value.Split(' ');

            if (s.Length == 1)
            {
                try { return new Money(System.Convert.ToDouble(s[0])); }
                catch { return new Money(); }
            }
            else
            {
                try { return new Money(System.Convert.ToDouble(s[0]), s[1]); }
                catch { return new Money(); }
            }
        }

        #endregion
        #region To String

        /// <summary>
        /// Shows one decimal, so 1,234,567 displays as "1.2 B".
        /// </summary>
        public override string ToString()
        {
            return ToString("0.0", true);
        }

        public string ToString(string format)
        {
            return ToString(format, true);
        }

        /// <summary>
        /// Normalises this instance before formatting. A space and the letter unit are appended
        /// only when unit is above 0.
        /// </summary>
        public string ToString(string format, bool showUnit)
        {
            SetMoney();
            string str = GetValue(format);
            if (!showUnit)
                return str;

            if (unit == 0)
                return str;
            else return str + " " + GetUnitString(unit);
        }

        #endregion
        public override bool Equals(object obj)
        {
            if (!(obj is Money))
                return false;
            else return Equals((Money)obj);
        }

        public bool Equals(Money other)
        {
            return value == other.value && unit == other.unit;
        }

        /// <summary>
        /// Hashes the normalised value plus unit × 1000, which is the comparison score without its
        /// sign term.
        /// </summary>
        public override int GetHashCode()
        {
            SetMoney();
            return (value + unit * 1000).GetHashCode();
        }
    }
}
