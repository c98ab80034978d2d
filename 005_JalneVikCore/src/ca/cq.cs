using System.Text;

namespace ca
{
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal class cq
{
/// <summary>
/// Decode reads whatever array this holds. Texts already in cache are not updated if the array or
/// its contents change.
/// </summary>
internal static byte[] data;
/// <summary>
/// A null entry means the text has not been decoded yet. The static constructor sets this before
/// any accessor runs.
/// </summary>
internal static string[] cache;

/// <summary>
/// Decodes one text from the block and stores it in its slot. i is the slot, and offset and length
/// are byte positions in data, not character counts. Every accessor passes its own fixed triple,
/// and nothing else checks it.
/// </summary>
private static string Decode(int i, int offset, int length)
{
    // Length counts UTF-8 bytes, so a text with multi-byte characters has fewer chars than its
    // length. Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing. A
    // range past the end of data throws ArgumentOutOfRangeException, and the slot stays null.
    string s = Encoding.UTF8.GetString(data, offset, length);
    // GetString never returns null, so once a slot is filled the accessor's ?? check skips Decode
    // from then on. A zero length would cache an empty string the same way. If two threads make
    // the first call at the same time, each may decode and store. Both results have equal content,
    // so later readers see the same text either way.
    cache[i] = s;
    return s;
}

/// <summary>
/// Each accessor reads its own slot and decodes only while that slot is null. The slot number here
/// must match the one passed to Decode, or one text would be cached under another accessor's slot.
/// </summary>
public static string A() => cache[0] ?? Decode(0, 0, 3);
/// <summary>
/// Entries lie back to back: each offset is the previous offset plus the previous length. Here 0 +
/// 3 = 3, and the next offset is 3 + 13 = 16. Changing one length means shifting every later offset
/// by the same amount.
/// </summary>
public static string a() => cache[1] ?? Decode(1, 3, 13);
public static string B() => cache[2] ?? Decode(2, 16, 3);
public static string b() => cache[3] ?? Decode(3, 19, 14);
public static string C() => cache[4] ?? Decode(4, 33, 18);
public static string c() => cache[5] ?? Decode(5, 51, 15);
public static string D() => cache[6] ?? Decode(6, 66, 15);
public static string d() => cache[7] ?? Decode(7, 81, 19);
public static string E() => cache[8] ?? Decode(8, 100, 16);
public static string e() => cache[9] ?? Decode(9, 116, 31);
public static string F() => cache[10] ?? Decode(10, 147, 17);
public static string f() => cache[11] ?? Decode(11, 164, 8);
public static string G() => cache[12] ?? Decode(12, 172, 14);
public static string g() => cache[13] ?? Decode(13, 186, 22);
public static string H() => cache[14] ?? Decode(14, 208, 20);
public static string h() => cache[15] ?? Decode(15, 228, 20);
public static string I() => cache[16] ?? Decode(16, 248, 11);
public static string i() => cache[17] ?? Decode(17, 259, 6);
public static string J() => cache[18] ?? Decode(18, 265, 8);
public static string j() => cache[19] ?? Decode(19, 273, 8);
public static string K() => cache[20] ?? Decode(20, 281, 3);
public static string k() => cache[21] ?? Decode(21, 284, 10);
public static string L() => cache[22] ?? Decode(22, 294, 11);
public static string l() => cache[23] ?? Decode(23, 305, 14);
public static string M() => cache[24] ?? Decode(24, 319, 15);
public static string m() => cache[25] ?? Decode(25, 334, 13);
public static string N() => cache[26] ?? Decode(26, 347, 17);
public static string n() => cache[27] ?? Decode(27, 364, 17);
public static string O() => cache[28] ?? Decode(28, 381, 15);
public static string o() => cache[29] ?? Decode(29, 396, 17);
public static string P() => cache[30] ?? Decode(30, 413, 12);
public static string p() => cache[31] ?? Decode(31, 425, 11);
public static string Q() => cache[32] ?? Decode(32, 436, 10);
public static string q() => cache[33] ?? Decode(33, 446, 14);
public static string R() => cache[34] ?? Decode(34, 460, 21);
public static string r() => cache[35] ?? Decode(35, 481, 10);
public static string S() => cache[36] ?? Decode(36, 491, 17);
public static string s() => cache[37] ?? Decode(37, 508, 22);
public static string T() => cache[38] ?? Decode(38, 530, 25);
public static string t() => cache[39] ?? Decode(39, 555, 8);
public static string U() => cache[40] ?? Decode(40, 563, 12);
public static string u() => cache[41] ?? Decode(41, 575, 11);
public static string V() => cache[42] ?? Decode(42, 586, 12);
public static string v() => cache[43] ?? Decode(43, 598, 14);
public static string W() => cache[44] ?? Decode(44, 612, 18);
public static string w() => cache[45] ?? Decode(45, 630, 17);
public static string X() => cache[46] ?? Decode(46, 647, 10);
public static string x() => cache[47] ?? Decode(47, 657, 14);
public static string Y() => cache[48] ?? Decode(48, 671, 13);
public static string y() => cache[49] ?? Decode(49, 684, 14);
public static string Z() => cache[50] ?? Decode(50, 698, 16);
public static string z() => cache[51] ?? Decode(51, 714, 9);
public static string aA() => cache[52] ?? Decode(52, 723, 13);
public static string aa() => cache[53] ?? Decode(53, 736, 12);
public static string aB() => cache[54] ?? Decode(54, 748, 13);
public static string ab() => cache[55] ?? Decode(55, 761, 15);
public static string aC() => cache[56] ?? Decode(56, 776, 16);
public static string ac() => cache[57] ?? Decode(57, 792, 20);
public static string aD() => cache[58] ?? Decode(58, 812, 16);
public static string ad() => cache[59] ?? Decode(59, 828, 9);
public static string aE() => cache[60] ?? Decode(60, 837, 13);
public static string ae() => cache[61] ?? Decode(61, 850, 12);
public static string aF() => cache[62] ?? Decode(62, 862, 13);
public static string af() => cache[63] ?? Decode(63, 875, 15);
public static string aG() => cache[64] ?? Decode(64, 890, 16);
public static string ag() => cache[65] ?? Decode(65, 906, 20);
public static string aH() => cache[66] ?? Decode(66, 926, 16);
public static string ah() => cache[67] ?? Decode(67, 942, 5);
public static string aI() => cache[68] ?? Decode(68, 947, 10);
public static string ai() => cache[69] ?? Decode(69, 957, 16);
public static string aJ() => cache[70] ?? Decode(70, 973, 13);
public static string aj() => cache[71] ?? Decode(71, 986, 14);
public static string aK() => cache[72] ?? Decode(72, 1000, 18);
public static string ak() => cache[73] ?? Decode(73, 1018, 20);
public static string aL() => cache[74] ?? Decode(74, 1038, 18);
public static string al() => cache[75] ?? Decode(75, 1056, 20);
public static string aM() => cache[76] ?? Decode(76, 1076, 18);
public static string am() => cache[77] ?? Decode(77, 1094, 7);
public static string aN() => cache[78] ?? Decode(78, 1101, 14);
public static string an() => cache[79] ?? Decode(79, 1115, 13);
public static string aO() => cache[80] ?? Decode(80, 1128, 15);
public static string ao() => cache[81] ?? Decode(81, 1143, 17);
public static string aP() => cache[82] ?? Decode(82, 1160, 13);
public static string ap() => cache[83] ?? Decode(83, 1173, 15);
public static string aQ() => cache[84] ?? Decode(84, 1188, 8);
public static string aq() => cache[85] ?? Decode(85, 1196, 10);
public static string aR() => cache[86] ?? Decode(86, 1206, 12);
public static string ar() => cache[87] ?? Decode(87, 1218, 15);
public static string aS() => cache[88] ?? Decode(88, 1233, 13);
public static string @as() => cache[89] ?? Decode(89, 1246, 15);
public static string aT() => cache[90] ?? Decode(90, 1261, 16);
public static string at() => cache[91] ?? Decode(91, 1277, 18);
public static string aU() => cache[92] ?? Decode(92, 1295, 18);
public static string au() => cache[93] ?? Decode(93, 1313, 14);
public static string aV() => cache[94] ?? Decode(94, 1327, 12);
public static string av() => cache[95] ?? Decode(95, 1339, 12);
public static string aW() => cache[96] ?? Decode(96, 1351, 12);
public static string aw() => cache[97] ?? Decode(97, 1363, 8);
public static string aX() => cache[98] ?? Decode(98, 1371, 13);
public static string ax() => cache[99] ?? Decode(99, 1384, 15);
public static string aY() => cache[100] ?? Decode(100, 1399, 10);
public static string ay() => cache[101] ?? Decode(101, 1409, 13);
public static string aZ() => cache[102] ?? Decode(102, 1422, 12);
public static string az() => cache[103] ?? Decode(103, 1434, 13);
public static string BA() => cache[104] ?? Decode(104, 1447, 15);
public static string Ba() => cache[105] ?? Decode(105, 1462, 15);
public static string BB() => cache[106] ?? Decode(106, 1477, 20);
public static string Bb() => cache[107] ?? Decode(107, 1497, 22);
public static string BC() => cache[108] ?? Decode(108, 1519, 15);
public static string Bc() => cache[109] ?? Decode(109, 1534, 20);
public static string BD() => cache[110] ?? Decode(110, 1554, 22);
public static string Bd() => cache[111] ?? Decode(111, 1576, 13);
public static string BE() => cache[112] ?? Decode(112, 1589, 17);
public static string Be() => cache[113] ?? Decode(113, 1606, 19);
public static string BF() => cache[114] ?? Decode(114, 1625, 11);
public static string Bf() => cache[115] ?? Decode(115, 1636, 12);
public static string BG() => cache[116] ?? Decode(116, 1648, 14);
public static string Bg() => cache[117] ?? Decode(117, 1662, 11);
public static string BH() => cache[118] ?? Decode(118, 1673, 12);
public static string Bh() => cache[119] ?? Decode(119, 1685, 13);
public static string BI() => cache[120] ?? Decode(120, 1698, 16);
public static string Bi() => cache[121] ?? Decode(121, 1714, 20);
public static string BJ() => cache[122] ?? Decode(122, 1734, 8);
public static string Bj() => cache[123] ?? Decode(123, 1742, 10);
public static string BK() => cache[124] ?? Decode(124, 1752, 16);
public static string Bk() => cache[125] ?? Decode(125, 1768, 9);
public static string BL() => cache[126] ?? Decode(126, 1777, 7);
public static string Bl() => cache[127] ?? Decode(127, 1784, 10);
public static string BM() => cache[128] ?? Decode(128, 1794, 6);
public static string Bm() => cache[129] ?? Decode(129, 1800, 13);
public static string BN() => cache[130] ?? Decode(130, 1813, 20);
public static string Bn() => cache[131] ?? Decode(131, 1833, 19);
public static string BO() => cache[132] ?? Decode(132, 1852, 24);
public static string Bo() => cache[133] ?? Decode(133, 1876, 21);
public static string BP() => cache[134] ?? Decode(134, 1897, 26);
public static string Bp() => cache[135] ?? Decode(135, 1923, 18);
public static string BQ() => cache[136] ?? Decode(136, 1941, 20);
public static string Bq() => cache[137] ?? Decode(137, 1961, 34);
public static string BR() => cache[138] ?? Decode(138, 1995, 42);
public static string Br() => cache[139] ?? Decode(139, 2037, 25);
public static string BS() => cache[140] ?? Decode(140, 2062, 27);
public static string Bs() => cache[141] ?? Decode(141, 2089, 15);
public static string BT() => cache[142] ?? Decode(142, 2104, 20);
public static string Bt() => cache[143] ?? Decode(143, 2124, 33);
public static string BU() => cache[144] ?? Decode(144, 2157, 47);
public static string Bu() => cache[145] ?? Decode(145, 2204, 29);
public static string BV() => cache[146] ?? Decode(146, 2233, 27);
public static string Bv() => cache[147] ?? Decode(147, 2260, 17);
public static string BW() => cache[148] ?? Decode(148, 2277, 15);
public static string Bw() => cache[149] ?? Decode(149, 2292, 20);
public static string BX() => cache[150] ?? Decode(150, 2312, 14);
public static string Bx() => cache[151] ?? Decode(151, 2326, 20);
public static string BY() => cache[152] ?? Decode(152, 2346, 29);
public static string By() => cache[153] ?? Decode(153, 2375, 27);
public static string BZ() => cache[154] ?? Decode(154, 2402, 17);
public static string Bz() => cache[155] ?? Decode(155, 2419, 14);
public static string bA() => cache[156] ?? Decode(156, 2433, 25);
public static string ba() => cache[157] ?? Decode(157, 2458, 18);
public static string bB() => cache[158] ?? Decode(158, 2476, 16);
public static string bb() => cache[159] ?? Decode(159, 2492, 21);
public static string bC() => cache[160] ?? Decode(160, 2513, 15);
public static string bc() => cache[161] ?? Decode(161, 2528, 28);
public static string bD() => cache[162] ?? Decode(162, 2556, 31);
public static string bd() => cache[163] ?? Decode(163, 2587, 29);
public static string bE() => cache[164] ?? Decode(164, 2616, 18);
public static string be() => cache[165] ?? Decode(165, 2634, 16);
public static string bF() => cache[166] ?? Decode(166, 2650, 21);
public static string bf() => cache[167] ?? Decode(167, 2671, 15);
public static string bG() => cache[168] ?? Decode(168, 2686, 19);
public static string bg() => cache[169] ?? Decode(169, 2705, 31);
public static string bH() => cache[170] ?? Decode(170, 2736, 29);
public static string bh() => cache[171] ?? Decode(171, 2765, 21);
public static string bI() => cache[172] ?? Decode(172, 2786, 32);
public static string bi() => cache[173] ?? Decode(173, 2818, 29);
public static string bJ() => cache[174] ?? Decode(174, 2847, 20);
public static string bj() => cache[175] ?? Decode(175, 2867, 25);
public static string bK() => cache[176] ?? Decode(176, 2892, 30);
public static string bk() => cache[177] ?? Decode(177, 2922, 25);
public static string bL() => cache[178] ?? Decode(178, 2947, 37);
public static string bl() => cache[179] ?? Decode(179, 2984, 19);
public static string bM() => cache[180] ?? Decode(180, 3003, 18);
public static string bm() => cache[181] ?? Decode(181, 3021, 19);
public static string bN() => cache[182] ?? Decode(182, 3040, 22);
public static string bn() => cache[183] ?? Decode(183, 3062, 31);
public static string bO() => cache[184] ?? Decode(184, 3093, 33);
public static string bo() => cache[185] ?? Decode(185, 3126, 15);
public static string bP() => cache[186] ?? Decode(186, 3141, 28);
public static string bp() => cache[187] ?? Decode(187, 3169, 23);
public static string bQ() => cache[188] ?? Decode(188, 3192, 15);
public static string bq() => cache[189] ?? Decode(189, 3207, 21);
public static string bR() => cache[190] ?? Decode(190, 3228, 26);
public static string br() => cache[191] ?? Decode(191, 3254, 37);
public static string bS() => cache[192] ?? Decode(192, 3291, 34);
/// <summary>
/// This is the longest entry. The next offset checks it: 3325 + 79 = 3404.
/// </summary>
public static string bs() => cache[193] ?? Decode(193, 3325, 79);
public static string bT() => cache[194] ?? Decode(194, 3404, 31);
public static string bt() => cache[195] ?? Decode(195, 3435, 27);
public static string bU() => cache[196] ?? Decode(196, 3462, 41);
public static string bu() => cache[197] ?? Decode(197, 3503, 49);
public static string bV() => cache[198] ?? Decode(198, 3552, 23);
public static string bv() => cache[199] ?? Decode(199, 3575, 16);
public static string bW() => cache[200] ?? Decode(200, 3591, 21);
public static string bw() => cache[201] ?? Decode(201, 3612, 15);
public static string bX() => cache[202] ?? Decode(202, 3627, 29);
public static string bx() => cache[203] ?? Decode(203, 3656, 51);
public static string bY() => cache[204] ?? Decode(204, 3707, 54);
public static string by() => cache[205] ?? Decode(205, 3761, 70);
public static string bZ() => cache[206] ?? Decode(206, 3831, 19);
/// <summary>
/// This is the last entry, so the texts cover bytes 0 through 3883 (3850 + 34 = 3884). The block
/// must hold at least that many bytes, or this accessor throws when called.
/// </summary>
public static string bz() => cache[207] ?? Decode(207, 3850, 34);

/// <summary>
/// The runtime runs this once, before any accessor or Decode can touch data or cache. So the block
/// is already turned back into text bytes before its first read.
/// </summary>
static cq()
{
    // There are 208 slots, one for each index 0 through 207 used by the accessors. A new text
    // needs a larger array here, or its accessor throws IndexOutOfRangeException.
    cache = new string[208];
    data = new byte[]{138,128,136,229,199,204,201,195,209,198,243,213,199,211,209,214,154,192,152,240,205,254,223,201,219,197,209,197,211,211,148,136,170,167,168,219,235,226,237,228,236,234,238,230,194,230,253,246,186,166,184,181,190,204,232,252,230,230,227,197,243,239,224,181,215,203,196,201,167,156,184,140,143,147,133,147,131,131,196,216,218,215,216,188,134,143,149,143,147,135,153,158,152,179,149,129,175,235,245,233,226,239,133,190,148,174,130,173,169,164,175,160,190,251,229,249,242,255,149,174,156,188,164,144,181,163,189,163,
75,95,77,77,97,65,120,69,75,80,100,68,80,78,71,64,26,6,24,106,113,121,104,113,123,125,123,110,
114,118,96,116,85,79,65,91,93,96,106,121,78,106,110,106,113,104,118,110,105,107,121,122,123,49,118,110,125,125,
99,126,112,99,120,124,4,0,69,27,11,28,24,12,23,17,1,15,18,73,0,7,9,20,30,13,18,22,18,22,95,16,
28,30,2,31,29,27,45,101,44,43,61,32,42,57,46,42,46,42,107,52,33,55,44,50,59,60,45,113,56,63,33,60,
54,37,58,62,58,62,132,207,202,237,199,193,201,228,204,247,193,202,195,198,211,196,195,255,221,213,215,201,217,207,203,227,255,226,
230,216,199,155,203,232,235,236,253,252,220,226,241,173,193,229,226,206,240,224,247,203,247,234,176,205,249,240,253,229,245,216,226,242,249,197,133,152,198,170,134,
142,130,138,135,179,146,136,133,130,180,138,137,213,187,149,155,158,142,190,147,129,132,161,153,132,218,182,162,174,171,162,161,186,184,227,129,162,179,169,150,168,183,
235,153,179,189,186,181,176,169,169,252,151,181,179,162,135,187,166,4,125,71,64,74,102,66,91,77,74,67,68,118,72,87,11,126,94,84,92,74,90,117,83,68,92,89,
82,83,103,91,70,36,79,97,122,109,96,121,99,118,83,111,114,40,84,113,118,106,126,118,125,78,112,111,51,64,118,100,100,100,121,68,122,
25,69,39,25,11,1,40,31,3,20,5,19,54,8,23,75,55,26,22,12,31,19,40,15,19,29,3,16,21,3,29,26,36,8,41,58,38,11,
62,44,53,38,50,2,39,52,44,1,40,58,47,60,44,113,29,62,49,54,35,34,21,54,39,61,238,217,201,222,203,221,130,251,203,198,
215,233,207,212,208,202,200,194,251,216,205,215,248,207,211,196,213,195,152,250,213,219,235,236,237,218,235,251,248,228,236,228,
243,209,244,232,224,240,249,239,235,201,236,240,248,232,241,231,190,199,255,242,227,197,152,132,140,156,141,155,194,172,134,
135,176,147,137,131,145,134,142,213,189,157,151,139,172,143,157,151,133,146,130,217,176,144,166,174,188,172,158,189,163,169,183,160,180,
239,150,181,173,171,174,151,185,187,187,179,140,175,189,183,165,178,162,249,150,167,79,74,67,107,91,67,71,125,80,76,77,
78,82,78,75,75,73,107,74,86,83,80,72,84,93,93,30,103,95,82,67,101,120,100,101,102,122,102,99,99,44,66,100,101,86,117,107,
104,117,111,113,118,112,49,89,121,123,103,64,99,121,122,123,97,3,4,6,71,42,10,0,8,22,6,35,20,21,19,11,8,31,9,11,
58,11,12,8,18,31,22,2,95,32,30,17,2,9,62,59,61,33,34,41,63,108,2,36,37,5,50,55,49,53,54,61,43,112,26,56,52,38,
16,37,34,34,56,57,48,216,133,236,204,194,202,216,200,225,214,211,213,201,202,193,215,148,235,217,192,250,218,222,201,241,198,195,197,217,
218,209,199,164,221,231,224,234,223,237,244,239,230,238,245,197,242,247,241,245,246,253,235,176,222,248,249,214,246,242,229,197,226,228,229,134,130,141,155,157,188,153,157,
146,143,137,132,148,201,178,140,159,140,171,140,142,143,144,148,151,129,222,176,146,147,167,128,186,187,164,160,171,189,226,136,166,170,180,146,179,183,180,169,179,190,170,247,154,186,176,184,166,182,131,164,166,167,184,188,79,89,6,121,
79,86,104,72,64,87,115,84,86,87,72,76,95,73,22,111,81,86,88,109,83,74,93,84,88,67,103,64,122,123,100,96,107,125,34,76,102,103,
68,100,100,115,87,113,117,120,115,74,106,112,127,118,60,69,121,116,97,68,96,122,9,0,70,40,10,5,25,30,22,14,5,15,18,52,16,10,25,16,86,49,23,12,
8,18,0,10,32,4,4,20,28,20,57,46,7,59,42,42,62,62,18,54,50,34,46,38,55,32,21,41,60,60,44,113,10,52,55,36,0,36,36,52,60,52,217,206,231,219,202,202,222,131,
225,209,197,192,210,194,244,208,200,216,208,216,205,218,243,207,214,214,194,159,243,211,221,193,218,254,250,234,230,238,255,232,205,241,228,228,244,169,192,224,246,254,236,252,206,234,238,254,250,242,227,244,217,229,240,240,152,197,190,
134,135,139,190,136,146,140,146,149,149,163,133,150,146,153,151,152,140,155,210,171,155,150,135,163,147,135,155,135,190,184,230,154,175,163,169,190,144,166,176,174,180,179,183,235,138,169,183,191,183,171,175,143,183,163,191,163,162,164,250,156,68,93,77,
71,90,64,94,84,112,70,80,78,84,83,87,11,96,90,83,88,74,109,89,77,93,65,68,66,24,103,70,92,100,127,73,61,93,106,120,121,107,109,103,114,83,116,97,
119,105,53,78,112,123,104,73,110,119,97,99,63,91,118,122,116,13,14,59,12,26,27,5,3,5,16,78,44,7,9,5,2,31,58,13,29,23,11,48,18,21,93,38,24,19,0,48,20,62,42,42,40,61,42,98,15,35,32,43,52,54,3,37,49,59,57,
57,42,59,113,14,56,33,39,63,35,51,4,49,33,222,194,198,206,221,129,255,197,205,209,212,194,211,211,215,233,211,216,221,215,205,214,210,218,156,242,211,197,223,193,
213,193,239,197,237,253,249,224,254,230,172,206,225,239,231,224,225,193,251,239,249,220,230,252,244,252,252,244,245,212,238,244,241,249,196,162,133,153,129,157,152,168,154,128,
133,141,200,162,156,149,149,137,140,188,134,143,153,147,129,150,131,180,142,135,145,155,185,174,187,231,152,166,169,186,135,187,176,164,168,180,161,182,244,150,185,183,191,184,
185,158,179,167,181,182,185,165,189,176,89,104,73,93,75,72,67,95,91,13,118,72,67,80,103,68,78,94,95,86,76,70,18,124,86,87,115,80,66,82,
83,90,120,114,38,76,106,102,120,78,99,119,101,102,105,117,125,43,94,126,116,124,106,122,95,113,125,103,120,120,120,112,87,116,30,10,4,6,9,44,0,2,22,11,9,15,1,36,5,17,
27,23,23,30,80,41,21,24,5,48,28,30,2,31,29,27,45,8,41,61,47,35,35,42,108,14,33,47,39,32,33,22,63,41,46,48,61,58,47,30,51,39,49,61,57,48,7,48,216,221,
193,202,203,220,239,204,214,194,204,206,193,137,242,204,223,204,235,220,204,201,213,222,215,192,243,208,194,214,216,218,237,165,197,232,224,238,235,232,209,230,242,247,239,228,225,202,
232,255,253,235,237,204,249,239,228,250,243,244,217,229,240,240,152,197,190,128,139,152,191,136,144,149,137,130,131,168,150,129,159,137,214,180,159,145,157,154,151,176,145,131,130,184,129,129,166,162,166,172,141,174,191,165,144,166,167,168,181,179,161,
183,138,186,187,178,191,184,185,139,179,161,185,176,184,163,128,180,77,102,93,69,90,70,92,65,71,98,67,66,73,82,74,81,125,73,87,76,78,107,78,72,81,88,116,84,90,94,66,80,120,114,95,104,124,106,100,98,119,112,101,78,115,
115,104,108,116,126,91,117,119,111,126,114,115,97,116,69,115,111,96,90,31,31,4,0,0,10,47,5,3,17,20,35,7,21,39,10,29,52,13,13,18,22,18,24,52,26,28,20,51,15,23,16,38,4,61,61,34,38,34,
40,1,34,51,41,11,46,42,48,41,8,49,45,59,50,61,45,6,32,56,56,36,35,23,39,207,220,255,219,203,193,207,197,225,207,201,209,196,200,197,215,222,239,221,193,202,254,223,222,
215,192,195,145,230,248,231,149,227,229,252,236,252,233,237,238,231,194,228,229,166,247,246,234,254,238,251,237,190,235,243,189,241,242,226,229,196,242,249,250,156,142,200,153,156,128,136,152,129,151,192,
135,148,136,137,197,153,154,138,141,179,158,146,136,147,159,156,136,214,154,155,145,163,173,177,233,190,189,165,174,167,128,161,175,165,162,168,229,179,181,174,182,183,188,185,253,
250,144,188,180,183,165,244,180,70,71,1,106,65,66,92,65,71,87,69,1,69,70,87,77,26,72,89,85,91,124,83,80,66,95,85,69,83,23,87,71,111,111,97,125,46,124,109,97,103,85,
111,104,98,39,119,100,118,126,107,57,119,113,106,114,123,112,117,49,62,69,113,99,15,25,27,12,78,28,24,2,1,8,73,50,9,1,16,69,30,30,20,28,10,26,92,20,28,5,31,24,21,18,
84,93,2,34,44,44,110,100,108,31,39,53,37,51,53,34,100,54,46,52,59,50,119,30,44,45,62,42,112,53,63,36,55,58,223,197,220,137,218,192,140,196,204,213,207,200,197,194,247,208,201,203,221,215,218,
159,221,211,214,147,194,212,197,194,217,208,170,226,230,255,225,230,239,232,241,209,229,245,243,245,234,165,234,233,247,253,235,252,232,238,221,227,245,255,182,243,230,244,157,142,154,201,131,142,130,152,131,143,140,152,180,130,135,138,136,159,216,148,159,145,137,156,158,
211,149,137,134,146,154,134,175,184,232,230,238,189,169,187,167,173,181,164,181,148,172,170,173,251,172,177,187,255,191,188,161,187,240,181,164,182,163,176,88,11,0,70,94,74,66,13,67,77,68,1,69,75,75,86,95,
27,87,78,80,31,79,85,91,85,68,24,96,94,81,66,42,109,125,101,98,47,111,108,113,107,32,101,116,102,115,96,104,59,112,112,109,107,115,111,107,94,113,127,119,112,113,53,9,10,27,1,78,11,30,12,21,6,18,65,21,
2,16,17,19,21,31,10,40,22,25,10,82,3,2,30,18,2,23,1,106,39,33,58,58,14,40,41,98,45,37,54,102,55,54,42,62,46,59,45,27,59,53,41,114,35,34,62,50,34,55,33,
138,207,205,221,207,198,192,222,230,198,204,196,210,194,132,213,200,212,220,204,221,203,236,207,219,221,196,145,212,214,198,214,229,239,237,169,226,238,238,232,238,240,211,241,234,238,240,165,234,233,247,253,235,252,232,189,231,
253,249,229,182,191,219,229,143,133,200,139,129,151,197,187,139,134,151,193,150,149,139,136,149,143,145,150,144,140,220,219,210,151,153,130,149,152,129,155,190,184,137,173,170,239,162,168,181,227,176,179,169,170,171,177,179,180,182,156,186,182,
168,253,162,161,191,188,185,163,189,186,68,111,77,69,75,91,73,13,10,64,65,79,69,66,72,12,26,75,74,86,83,80,72,84,93,93,102,88,83,64,20,86,127,120,124,102,99,106,126,45,110,106,
115,117,71,99,96,37,116,126,111,57,125,106,111,105,125,126,117,99,83,115,125,97,74,8,29,26,26,0,1,8,16,67,4,4,18,6,13,9,9,63,29,21,27,11,25,93,17,6,3,5,
25,26,17,7,24,46,43,44,39,57,41,109,50,34,57,44,35,41,48,54,122,115,8,56,39,127,56,56,48,39,35,120,21,54,58,54,207,199,135,202,193,221,222,200,193,215,128,194,211,212,208,202,
215,222,202,153,206,222,197,208,215,221,196,240,210,211,148,216,235,229,253,232,226,175,232,232,224,247,160,245,233,167,229,165,249,238,235,237,241,242,249,239,196,250,245,230,182,228,225,229,154,135,129,140,156,207,128,132,145,151,161,133,130,199,138,128,141,
219,139,140,142,143,144,148,151,129,181,149,159,131,212,134,191,187,184,165,167,170,190,237,166,166,180,160,175,171,183,129,191,183,189,173,187,255,175,168,162,163,188,184,179,165,132,180,83,11,91,92,94,95,64,68,71,81,83,1,66,66,70,81,73,
120,89,87,93,90,80,18,81,92,66,67,83,84,64,21,121,126,120,121,98,102,105,127,34,115,97,120,107,98,106,113,91,127,124,57,115,126,114,104,115,127,48,117,115,117,96,53,30,4,72,8,78,28,25,29,18,15,9,4,20,49,13,
0,13,91,11,13,17,28,23,93,3,6,17,31,2,30,0,28,47,56,27,61,33,44,39,109,35,39,42,52,53,51,41,32,52,47,120,113,23,49,115,18,39,39,127,21,55,58,53,50,207,130,254,192,203,216,
140,221,208,204,196,212,197,211,132,200,213,205,221,212,219,209,200,157,218,218,195,197,217,197,205,227,227,238,255,169,254,250,254,238,234,226,243,228,166,232,246,225,255,233,235,218,236,250,253,233,247,179,254,244,225,183,228,224,152,136,128,136,157,138,204,130,144,135,133,147,163,131,141,145,218,148,
138,217,140,154,159,152,155,133,149,209,134,130,134,150,162,170,187,172,238,160,190,169,167,177,132,164,170,162,176,160,250,180,170,189,187,173,252,245,135,189,162,180,181,178,189,163,79,79,1,106,79,65,79,72,78,3,82,68,69,66,77,83,
95,95,24,86,76,91,89,79,18,27,98,84,64,82,70,70,111,43,123,125,97,108,103,36,84,106,101,118,38,106,101,108,116,59,124,120,109,119,126,114,115,97,116,71,127,114,99,53,25,10,4,12,29,79,30,8,18,12,18,21,21,49,13,
0,13,91,8,11,17,25,21,9,82,1,21,1,25,5,0,6,28,34,45,62,110,38,34,59,39,45,52,46,52,62,100,55,63,43,55,43,42,44,31,60,62,48,37,61,55,35,49,117,240,202,195,200,218,143,195,195,130,
215,210,192,194,194,132,196,201,200,221,205,205,239,206,212,220,199,144,151,150,210,204,197,229,249,252,169,207,187,172,236,236,231,160,209,194,193,164,247,255,235,247,235,234,236,202,244,247,228,176,228,229,242,230,230,202,135,129,154,154,174,136,137,
205,134,132,136,146,199,145,150,159,137,139,217,216,223,140,152,128,158,153,130,133,158,155,155,185,140,173,167,171,189,173,161,226,176,185,178,178,162,169,229,169,190,172,173,183,177,187,174,132,186,181,166,246,164,173,166,94,78,69,9,
66,64,75,125,71,81,70,78,84,74,4,72,91,85,77,88,82,31,94,92,81,88,69,65,100,82,71,65,101,121,109,41,106,110,120,108,96,98,115,100,38,97,118,106,119,59,126,112,
114,122,81,124,124,114,119,116,54,49,52,118,31,24,28,6,3,6,22,8,66,8,5,24,4,8,5,23,30,91,11,17,17,13,8,30,7,7,3,60,23,25,21,18,47,107,59,48,61,59,
41,32,98,34,35,53,47,49,37,49,51,52,54,121,120,127,48,52,49,54,62,34,51,20,60,52,196,204,205,137,202,202,218,196,193,198,128,207,195,211,211,202,200,208,152,212,209,219,217,157,154,224,
196,208,216,211,213,217,229,229,237,166,198,224,255,249,173,192,236,232,227,233,240,172,186,250,246,253,190,233,245,248,229,179,243,254,248,249,241,246,158,130,135,135,206,139,137,153,131,138,140,146,175,138,148,138,136,143,216,137,140,144,
152,136,145,135,131,209,144,133,155,152,234,142,176,170,171,163,236,171,171,175,165,132,190,183,171,183,174,251,171,173,177,188,183,253,190,186,163,165,165,247,160,186,10,110,80,74,75,67,122,68,71,84,0,64,66,67,77,81,83,84,86,88,
82,31,89,69,66,86,94,66,83,68,20,89,99,120,124,41,111,97,104,45,112,102,112,110,116,115,119,68,126,127,56,118,108,63,120,120,126,118,100,116,54,120,100,112,24,10,28,0,1,1,13,1,66,6,24,17,3,9,23,0,9,
91,25,23,26,95,31,28,6,22,23,30,4,30,17,6,28,34,45,62,110,63,62,34,38,54,35,53,102,36,37,49,63,60,55,43,55,58,47,28,54,55,112,63,51,32,116,54,203,223,205,
206,193,221,213,232,198,202,212,129,197,198,208,192,221,212,202,192,158,219,217,201,211,218,220,194,242,210,216,208,254,238,168,234,239,251,233,234,237,241,249,215,239,226,243,165,233,
242,226,252,237,179,188,254,253,255,255,227,229,183,245,251,142,203,138,155,143,129,136,158,163,135,132,205,198,130,128,140,142,219,153,151,154,223,152,152,158,150,132,148,214,132,157,143,175,235,175,187,161,186,188,190,238,227,163,174,170,
168,182,182,250,186,182,189,254,189,174,188,188,183,163,135,191,178,163,245,89,78,90,95,71,76,73,94,14,3,65,82,85,66,80,5,78,66,72,92,77,19,28,82,64,87,85,67,22,68,64,84,126,126,123,108,125,47,109,99,102,35,119,110,
116,108,97,119,105,90,124,125,50,63,121,121,123,103,48,112,120,115,52,113,15,7,13,29,11,79,31,8,16,21,9,2,3,20,72,69,27,8,11,28,10,95,8,4,2,22,3,93,86,24,6,17,47,57,104,58,58,46,56,56,49,38,51,
97,39,41,32,101,45,52,42,50,59,45,47,11,59,54,39,113,37,50,38,35,195,200,205,137,193,221,200,200,208,208,244,192,205,194,136,133,223,223,209,205,158,222,210,217,146,222,223,199,211,151,199,208,248,253,225,234,235,175,227,255,230,230,242,242};
// The loop changes the block in place, once, over every byte. XOR undoes itself, so a second pass
// would restore the stored form. That is why this must stay inside the static constructor and not
// be called again.
for (int i = 0; i < data.Length; i++)
{
    // The key depends on the byte's position. The int result is cut down to its low 8 bits, so in
    // effect the key is (i & 0xFF) ^ 170. At index 0 it is 170, at index 1 it is 171, and at index
    // 256 it is 170 again. Inserting or removing a stored byte moves every later byte to a new
    // key, so everything after the edit must be encoded again.
    data[i] = (byte)(data[i] ^ i ^ 170);
}
}
}
}
