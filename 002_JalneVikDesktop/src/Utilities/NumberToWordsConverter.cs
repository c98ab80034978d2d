/*
 * Spells a decimal amount out in words in one of three languages, picked by a lowercased language
 * code, with English as the fallback. Convert rounds the amount to two places and splits it into a
 * whole part and a hundredths part, and each language's To method words the two parts separately
 * and joins them. Each Group method takes three-digit groups from the lowest up while counting
 * their position. A ChunkWordFactory method words one group and adds a word that depends on its
 * position. Groups are inserted at the front of the list, so the highest group comes first.
 */
using System;
using System.Collections.Generic;

namespace JalneVik.Desktop.Utilities
{
    public static class NumberToWordsConverter
    {
        /// <summary>
        /// Ones, Tens and Hundreds tables are indexed by one digit from 0 to 9, and Teens tables by
        /// value minus ten; entry 0 of every Tens table is never read, because values under ten
        /// never reach a tens branch.
        /// </summary>
        private static readonly string[] ArabicOnes = { eaa.fkk.TH(), eaa.fkk.aQf(), eaa.fkk.aQG(), eaa.fkk.aQg(), eaa.fkk.aQH(), eaa.fkk.aQh(), eaa.fkk.aQI(), eaa.fkk.aQi(), eaa.fkk.aQJ(), eaa.fkk.aQj() };
        private static readonly string[] ArabicTeens = { eaa.fkk.aQK(), eaa.fkk.aQk(), eaa.fkk.aQL(), eaa.fkk.aQl(), eaa.fkk.aQM(), eaa.fkk.aQm(), eaa.fkk.aQN(), eaa.fkk.aQn(), eaa.fkk.aQO(), eaa.fkk.aQo() };
        private static readonly string[] ArabicTens = { eaa.fkk.TH(), eaa.fkk.aQK(), eaa.fkk.aQP(), eaa.fkk.aQp(), eaa.fkk.aQQ(), eaa.fkk.aQq(), eaa.fkk.aQR(), eaa.fkk.aQr(), eaa.fkk.aQS(), eaa.fkk.aQs() };
        private static readonly string[] ArabicHundreds = { eaa.fkk.TH(), eaa.fkk.aQT(), eaa.fkk.aQt(), eaa.fkk.aQU(), eaa.fkk.aQu(), eaa.fkk.aQV(), eaa.fkk.aQv(), eaa.fkk.aQW(), eaa.fkk.aQw(), eaa.fkk.aQX() };
        private static readonly string[] EnglishOnes = { eaa.fkk.TH(), eaa.fkk.aQx(), eaa.fkk.aQY(), eaa.fkk.aQy(), eaa.fkk.aQZ(), eaa.fkk.aQz(), eaa.fkk.aqA(), eaa.fkk.aqa(), eaa.fkk.aqB(), eaa.fkk.aqb() };
        private static readonly string[] EnglishTeens = { eaa.fkk.aqC(), eaa.fkk.aqc(), eaa.fkk.aqD(), eaa.fkk.aqd(), eaa.fkk.aqE(), eaa.fkk.aqe(), eaa.fkk.aqF(), eaa.fkk.aqf(), eaa.fkk.aqG(), eaa.fkk.aqg() };
        private static readonly string[] EnglishTens = { eaa.fkk.TH(), eaa.fkk.aqC(), eaa.fkk.aqH(), eaa.fkk.aqh(), eaa.fkk.aqI(), eaa.fkk.aqi(), eaa.fkk.aqJ(), eaa.fkk.aqj(), eaa.fkk.apU(), eaa.fkk.aqK() };
        private static readonly string[] KurdishOnes = { eaa.fkk.TH(), eaa.fkk.aqk(), eaa.fkk.aqL(), eaa.fkk.aql(), eaa.fkk.aqM(), eaa.fkk.aqm(), eaa.fkk.aqA(), eaa.fkk.aqN(), eaa.fkk.aqn(), eaa.fkk.aqO() };
        private static readonly string[] KurdishTeens = { eaa.fkk.aqo(), eaa.fkk.aqP(), eaa.fkk.aqp(), eaa.fkk.aqQ(), eaa.fkk.aqq(), eaa.fkk.aqR(), eaa.fkk.aqr(), eaa.fkk.aqS(), eaa.fkk.aqs(), eaa.fkk.aqT() };
        private static readonly string[] KurdishTens = { eaa.fkk.TH(), eaa.fkk.aqo(), eaa.fkk.aqt(), eaa.fkk.aqU(), eaa.fkk.aqu(), eaa.fkk.aqV(), eaa.fkk.aqv(), eaa.fkk.aqW(), eaa.fkk.aqw(), eaa.fkk.aqX() };

        public static string Convert(decimal amount, string lang)
        {
            // A null code falls back to nK(); the match is exact after lowercasing, and any other
            // code goes to English.
            lang = lang?.ToLowerInvariant() ?? eaa.fkk.nK();
            // Math.Round defaults to banker's rounding, so 2.345m becomes 2.34; 1234.567m becomes
            // 1234.57, which gives intPart 1234 and fractionPart 57.
            amount = Math.Round(amount, 2);
            // A value outside the long range makes this cast throw OverflowException.
            long intPart = (long)Math.Truncate(amount);
            int fractionPart = (int)Math.Round((amount - Math.Truncate(amount)) * 100);

            if (lang == eaa.fkk.mA()) return ToArabic(intPart, fractionPart);
            if (lang == eaa.fkk.nL()) return ToKurdish(intPart, fractionPart);
            return ToEnglish(intPart, fractionPart);
        }

        /// <summary>
        /// Both parts zero return a fixed word; otherwise only a part greater than zero is worded,
        /// with its own fixed text around it.
        /// </summary>
        private static string ToArabic(long intPart, int fractionPart)
        {
            if (intPart == 0 && fractionPart == 0) return eaa.fkk.apI();

            var parts = new List<string>();
            if (intPart > 0) parts.Add(ConvertArabicGroup(intPart) + eaa.fkk.api());
            if (fractionPart > 0) parts.Add(eaa.fkk.apJ() + ConvertArabicGroup(fractionPart) + eaa.fkk.apj());

            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// For 1234 the first pass words chunk 234 at pos 0, and the next words chunk 1 at pos 1.
        /// Inserting at index 0 puts the pos-1 words first. Zero groups, as in 1000005, are skipped
        /// but still advance pos.
        /// </summary>
        private static string ConvertArabicGroup(long n)
        {
            if (n == 0) return eaa.fkk.apK();
            var parts = new List<string>();
            int pos = 0;

            while (n > 0)
            {
                int chunk = (int)(n % 1000);
                if (chunk > 0)
                {
                    var wordFn = GetArabicChunkWordFactory(chunk, pos);
                    if (!string.IsNullOrEmpty(wordFn)) parts.Insert(0, wordFn);
                }

                n /= 1000;
                pos++;
            }

            return string.Join(eaa.fkk.apk(), parts);
        }

        /// <summary>
        /// For 345: h=3, r=45, t=4, o=5, which gives ArabicHundreds[3], then ArabicOnes[5] before
        /// ArabicTens[4]; a remainder of 10–19 uses ArabicTeens[r - 10] instead.
        /// </summary>
        private static string ConvertArabicHundreds(int num)
        {
            int h = num / 100;
            int r = num % 100;
            int t = r / 10;
            int o = r % 10;

            var parts = new List<string>();
            if (h > 0) parts.Add(ArabicHundreds[h]);

            if (r > 0)
            {
                if (r >= 10 && r < 20) parts.Add(ArabicTeens[r - 10]);
                else
                {
                    if (o > 0) parts.Add(ArabicOnes[o]);
                    if (t > 0) parts.Add(ArabicTens[t]);
                }
            }

            return string.Join(eaa.fkk.apk(), parts);
        }

        /// <summary>
        /// Positions 1–3 are the groups for 10^3, 10^6 and 10^9. A group of 1 or 2 becomes a single
        /// word, 3–10 take one suffix, and every other value takes the word returned for 1. Chunk 5
        /// at pos 1 gives ConvertArabicHundreds(5), aGe() and apM().
        /// </summary>
        private static string GetArabicChunkWordFactory(long chunk, int pos)
        {
            if (chunk == 0) return eaa.fkk.TH();
            if (pos == 0) return ConvertArabicHundreds((int)chunk);

            string suffix = eaa.fkk.TH();

            if (pos == 1)
            {
                if (chunk == 1) return eaa.fkk.apL();
                if (chunk == 2) return eaa.fkk.apl();
                suffix = chunk >= 3 && chunk <= 10 ? eaa.fkk.apM() : eaa.fkk.apL();
            }
            else if (pos == 2)
            {
                if (chunk == 1) return eaa.fkk.apm();
                if (chunk == 2) return eaa.fkk.apN();
                suffix = chunk >= 3 && chunk <= 10 ? eaa.fkk.apn() : eaa.fkk.apm();
            }
            else if (pos == 3)
            {
                if (chunk == 1) return eaa.fkk.apO();
                if (chunk == 2) return eaa.fkk.apo();
                suffix = chunk >= 3 && chunk <= 10 ? eaa.fkk.apP() : eaa.fkk.apO();
            }

            // Groups from 10^12 upward match no branch and keep the initial suffix.
            return ConvertArabicHundreds((int)chunk) + eaa.fkk.aGe() + suffix;
        }

        /// <summary>
        /// Unit words go singular or plural by whether the count exceeds one: 1 takes apQ(), 2 or
        /// more take apq(), and the fraction does the same with apR() and apr().
        /// </summary>
        private static string ToEnglish(long intPart, int fractionPart)
        {
            if (intPart == 0 && fractionPart == 0) return eaa.fkk.app();

            var parts = new List<string>();
            if (intPart > 0)
            {
                string u = intPart > 1 ? eaa.fkk.apq() : eaa.fkk.apQ();
                parts.Add(ConvertEnglishGroup(intPart) + eaa.fkk.aGe() + u);
            }

            if (fractionPart > 0)
            {
                string du = fractionPart > 1 ? eaa.fkk.apr() : eaa.fkk.apR();
                parts.Add(eaa.fkk.apS() + ConvertEnglishGroup(fractionPart) + eaa.fkk.aGe() + du);
            }

            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// Only the pos-0 group gets isLast true, which lets it use the withAnd/addAnd endings
        /// below; higher groups always pass false.
        /// </summary>
        private static string ConvertEnglishGroup(long n)
        {
            if (n == 0) return eaa.fkk.aps();
            var parts = new List<string>();
            int pos = 0;

            while (n > 0)
            {
                int chunk = (int)(n % 1000);
                if (chunk > 0)
                {
                    bool isLast = pos == 0;
                    string w = GetEnglishChunkWordFactory(chunk, pos, isLast);
                    if (!string.IsNullOrEmpty(w)) parts.Insert(0, w);
                }

                n /= 1000;
                pos++;
            }

            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// Values under 20 come straight from the tables. Tens digits 7 and 9 join a prefix to a
        /// Teens entry: 75 gives apt() plus EnglishTeens[5], and 93 gives apV() plus
        /// EnglishTeens[3]. A tens digit of 8 joins apV() to an Ones entry. 71 and a round 80 have
        /// words of their own, and 80 also depends on withAnd.
        /// </summary>
        private static string ConvertEngChunk(int num, bool withAnd)
        {
            if (num < 10) return EnglishOnes[num];
            if (num < 20) return EnglishTeens[num - 10];

            int t = num / 10;
            int o = num % 10;

            if (t == 7) return o == 1 ? eaa.fkk.apT() : eaa.fkk.apt() + EnglishTeens[o];
            if (t == 8) return o == 0 ? withAnd ? eaa.fkk.apu() : eaa.fkk.apU() : eaa.fkk.apV() + EnglishOnes[o];
            if (t == 9) return eaa.fkk.apV() + EnglishTeens[o];

            // 42 gives EnglishTens[4], mT() and EnglishOnes[2]; a ones digit of 1 appends apv()
            // instead, and 0 leaves the tens word alone.
            return o == 1 ? EnglishTens[t] + eaa.fkk.apv() : (o > 1 ? EnglishTens[t] + eaa.fkk.mT() + EnglishOnes[o] : EnglishTens[t]);
        }

        /// <summary>
        /// A hundreds digit of 1 always becomes apW() alone. Other digits take apw() only when r is
        /// 0 and addAnd is set: 300 in the lowest group ends in apw(), and in a higher group it
        /// ends in apX().
        /// </summary>
        private static string ConvertEngHundreds(int num, bool addAnd)
        {
            int h = num / 100;
            int r = num % 100;
            var parts = new List<string>();

            if (h > 0)
            {
                if (h == 1) parts.Add(eaa.fkk.apW());
                else parts.Add(r == 0 && addAnd ? EnglishOnes[h] + eaa.fkk.apw() : EnglishOnes[h] + eaa.fkk.apX());
            }

            if (r > 0) parts.Add(ConvertEngChunk(r, addAnd));
            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// A group of exactly 1 at pos 1–3 is one word. Other groups append the scale word to their
        /// hundreds, so 2000 gives EnglishOnes[2] plus apY(). Pos 4 and above returns TH().
        /// </summary>
        private static string GetEnglishChunkWordFactory(long chunk, int pos, bool isLast)
        {
            if (chunk == 0) return eaa.fkk.TH();
            if (pos == 0) return ConvertEngHundreds((int)chunk, isLast);

            if (pos == 1)
            {
                if (chunk == 1) return eaa.fkk.apx();
                return ConvertEngHundreds((int)chunk, false) + eaa.fkk.apY();
            }

            if (pos == 2)
            {
                if (chunk == 1) return eaa.fkk.apy();
                return ConvertEngHundreds((int)chunk, false) + eaa.fkk.apZ();
            }

            if (pos == 3)
            {
                if (chunk == 1) return eaa.fkk.apz();
                return ConvertEngHundreds((int)chunk, false) + eaa.fkk.aQA();
            }

            return eaa.fkk.TH();
        }

        private static string ToKurdish(long intPart, int fractionPart)
        {
            if (intPart == 0 && fractionPart == 0) return eaa.fkk.aQa();

            var parts = new List<string>();
            if (intPart > 0)
            {
                string u = intPart > 1 ? eaa.fkk.aQb() : eaa.fkk.aQB();
                parts.Add(ConvertKurdishGroup(intPart) + eaa.fkk.aGe() + u);
            }

            if (fractionPart > 0)
            {
                string d = fractionPart > 1 ? eaa.fkk.aQC() : eaa.fkk.apW();
                parts.Add(eaa.fkk.aQc() + ConvertKurdishGroup(fractionPart) + eaa.fkk.aGe() + d);
            }

            return string.Join(eaa.fkk.aGe(), parts);
        }

        private static string ConvertKurdishGroup(long n)
        {
            if (n == 0) return eaa.fkk.aQD();
            var parts = new List<string>();
            int pos = 0;

            while (n > 0)
            {
                int chunk = (int)(n % 1000);
                if (chunk > 0)
                {
                    var w = GetKurdishChunkWordFactory(chunk, pos);
                    if (!string.IsNullOrEmpty(w)) parts.Insert(0, w);
                }

                n /= 1000;
                pos++;
            }

            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// Unlike the Arabic version, h = 1 also gets KurdishOnes[h] plus aQd(), and tens come
        /// before ones, joined by mT(): 345 gives KurdishOnes[3] plus aQd(), then KurdishTens[4],
        /// mT() and KurdishOnes[5].
        /// </summary>
        private static string ConvertKurdishHundreds(int num)
        {
            int h = num / 100;
            int r = num % 100;
            int t = r / 10;
            int o = r % 10;

            var parts = new List<string>();
            if (h > 0) parts.Add(KurdishOnes[h] + eaa.fkk.aQd());

            if (r > 0)
            {
                if (r < 10) parts.Add(KurdishOnes[r]);
                else if (r < 20) parts.Add(KurdishTeens[r - 10]);
                else if (o > 0) parts.Add(KurdishTens[t] + eaa.fkk.mT() + KurdishOnes[o]);
                else parts.Add(KurdishTens[t]);
            }

            return string.Join(eaa.fkk.aGe(), parts);
        }

        /// <summary>
        /// A group of 1 has no special case, so 1000 gives ConvertKurdishHundreds(1), aGe() and
        /// aQE().
        /// </summary>
        private static string GetKurdishChunkWordFactory(long chunk, int pos)
        {
            if (chunk == 0) return eaa.fkk.TH();
            if (pos == 0) return ConvertKurdishHundreds((int)chunk);

            string s;
            switch (pos)
            {
                case 1:
                    s = eaa.fkk.aQE();
                    break;
                case 2:
                    s = eaa.fkk.aQe();
                    break;
                case 3:
                    s = eaa.fkk.aQF();
                    break;
                default:
                    s = eaa.fkk.TH();
                    break;
            }

            return ConvertKurdishHundreds((int)chunk) + eaa.fkk.aGe() + s;
        }
    }
}
