/*
 * Holds a fixed set of FieldHash values, each built from a signed 32-bit integer and a small
 * integer, as public readonly instance fields. It hands them out either in reflection order or as
 * one cached array sorted by yx(). EnumerateFields finds the entries through reflection rather
 * than a hand-kept list, so adding or removing a public field changes what it yields with no other
 * edit. GetSortedFields builds on EnumerateFields, sorts once per instance under a lock, and then
 * returns that same array on every later call. The sortSuppressed flag is stored apart from the
 * cached array and is read and written through its own getter and setter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable All

#pragma warning disable 1591, 0162

// ReSharper disable InconsistentNaming
sealed class FieldHashRegistry {
	/// <summary>
	/// Field initializers run for every new FieldHashRegistry, so each instance creates its own
	/// FieldHash values for all 213 entries. Because the fields are readonly they cannot be
	/// reassigned after construction, so the array cached by GetSortedFields never falls out of
	/// step with them.
	/// </summary>
	public readonly FieldHash Entry001 = new FieldHash(1109362618, 7);
	/// <summary>
	/// Across these entries the second constructor argument ranges from 0 to 12, and most entries
	/// use 12.
	/// </summary>
	public readonly FieldHash Entry002 = new FieldHash(-419771971, 12);
	public readonly FieldHash Entry003 = new FieldHash(17765073, 12);
	public readonly FieldHash Entry004 = new FieldHash(-1187477935, 12);
	public readonly FieldHash Entry005 = new FieldHash(-406299307, 12);
	public readonly FieldHash Entry006 = new FieldHash(-1202940022, 12);
	public readonly FieldHash Entry007 = new FieldHash(1247856301, 7);
	public readonly FieldHash Entry008 = new FieldHash(1825229400, 7);
	public readonly FieldHash Entry009 = new FieldHash(-1640271975, 3);
	public readonly FieldHash Entry010 = new FieldHash(1898075541, 12);
	public readonly FieldHash Entry011 = new FieldHash(-426820566, 2);
	public readonly FieldHash Entry012 = new FieldHash(-274672265, 12);
	public readonly FieldHash Entry013 = new FieldHash(-2118022759, 12);
	public readonly FieldHash Entry014 = new FieldHash(1159135024, 12);
	public readonly FieldHash Entry015 = new FieldHash(712693915, 12);
	public readonly FieldHash Entry016 = new FieldHash(-1513720975, 12);
	public readonly FieldHash Entry017 = new FieldHash(862654875, 12);
	public readonly FieldHash Entry018 = new FieldHash(249184971, 7);
	public readonly FieldHash Entry019 = new FieldHash(-1223113036, 7);
	public readonly FieldHash Entry020 = new FieldHash(1297658342, 12);
	public readonly FieldHash Entry021 = new FieldHash(380589003, 12);
	public readonly FieldHash Entry022 = new FieldHash(241753941, 12);
	public readonly FieldHash Entry023 = new FieldHash(-310634781, 12);
	public readonly FieldHash Entry024 = new FieldHash(-1740551217, 12);
	/// <summary>
	/// Cache for GetSortedFields, null until its first call. Being private keeps it out of the
	/// public-only reflection filter in EnumerateFields, so its position among the public entries
	/// has no effect on what is enumerated or sorted.
	/// </summary>
	private FieldHash[] sortedFields;
	public readonly FieldHash Entry025 = new FieldHash(-1909915569, 12);
	public readonly FieldHash Entry026 = new FieldHash(413084594, 12);
	public readonly FieldHash Entry027 = new FieldHash(313453670, 12);
	public readonly FieldHash Entry028 = new FieldHash(443047881, 7);
	public readonly FieldHash Entry029 = new FieldHash(75878817, 7);
	public readonly FieldHash Entry030 = new FieldHash(-1125868999, 2);
	public readonly FieldHash Entry031 = new FieldHash(-1534961701, 10);
	public readonly FieldHash Entry032 = new FieldHash(-2060569399, 12);
	public readonly FieldHash Entry033 = new FieldHash(48005564, 12);
	public readonly FieldHash Entry034 = new FieldHash(640189082, 12);
	public readonly FieldHash Entry035 = new FieldHash(458863909, 7);
	public readonly FieldHash Entry036 = new FieldHash(808550173, 2);
	public readonly FieldHash Entry037 = new FieldHash(-287664457, 12);
	public readonly FieldHash Entry038 = new FieldHash(196127808, 12);
	public readonly FieldHash Entry039 = new FieldHash(520595821, 4);
	public readonly FieldHash Entry040 = new FieldHash(-1160592199, 12);
	public readonly FieldHash Entry041 = new FieldHash(245081352, 12);
	public readonly FieldHash Entry042 = new FieldHash(-1117217870, 12);
	public readonly FieldHash Entry043 = new FieldHash(-1739743091, 12);
	public readonly FieldHash Entry044 = new FieldHash(6223081, 12);
	public readonly FieldHash Entry045 = new FieldHash(-1734731396, 12);
	public readonly FieldHash Entry046 = new FieldHash(-1340248369, 0);
	public readonly FieldHash Entry047 = new FieldHash(1234009977, 12);
	public readonly FieldHash Entry048 = new FieldHash(-973387344, 12);
	public readonly FieldHash Entry049 = new FieldHash(-1543974108, 12);
	public readonly FieldHash Entry050 = new FieldHash(-226928847, 12);
	public readonly FieldHash Entry051 = new FieldHash(-297752662, 7);
	public readonly FieldHash Entry052 = new FieldHash(461323916, 12);
	public readonly FieldHash Entry053 = new FieldHash(-727224792, 12);
	public readonly FieldHash Entry054 = new FieldHash(-1633491599, 12);
	public readonly FieldHash Entry055 = new FieldHash(958166002, 0);
	public readonly FieldHash Entry056 = new FieldHash(1046219702, 12);
	public readonly FieldHash Entry057 = new FieldHash(-1524465859, 12);
	public readonly FieldHash Entry058 = new FieldHash(-1585841626, 6);
	public readonly FieldHash Entry059 = new FieldHash(2033633326, 12);
	public readonly FieldHash Entry060 = new FieldHash(2033362336, 12);
	public readonly FieldHash Entry061 = new FieldHash(499732753, 8);
	public readonly FieldHash Entry062 = new FieldHash(-471383882, 12);
	public readonly FieldHash Entry063 = new FieldHash(-2064155241, 7);
	public readonly FieldHash Entry064 = new FieldHash(902982827, 12);
	public readonly FieldHash Entry065 = new FieldHash(-1452883029, 12);
	public readonly FieldHash Entry066 = new FieldHash(269645678, 12);
	public readonly FieldHash Entry067 = new FieldHash(1446255467, 12);
	public readonly FieldHash Entry068 = new FieldHash(820327180, 0);
	public readonly FieldHash Entry069 = new FieldHash(-1126110041, 12);
	public readonly FieldHash Entry070 = new FieldHash(977477012, 12);
	public readonly FieldHash Entry071 = new FieldHash(-764545525, 12);
	public readonly FieldHash Entry072 = new FieldHash(556300127, 12);
	public readonly FieldHash Entry073 = new FieldHash(131631072, 12);
	public readonly FieldHash Entry074 = new FieldHash(-798455038, 12);
	public readonly FieldHash Entry075 = new FieldHash(979371956, 12);
	public readonly FieldHash Entry076 = new FieldHash(666852543, 7);
	public readonly FieldHash Entry077 = new FieldHash(-836915687, 7);
	public readonly FieldHash Entry078 = new FieldHash(-950322087, 12);
	public readonly FieldHash Entry079 = new FieldHash(-993992878, 12);
	public readonly FieldHash Entry080 = new FieldHash(-719870666, 12);
	public readonly FieldHash Entry081 = new FieldHash(1948165893, 7);
	public readonly FieldHash Entry082 = new FieldHash(914984117, 7);
	public readonly FieldHash Entry083 = new FieldHash(1026486909, 12);
	public readonly FieldHash Entry084 = new FieldHash(-440103377, 12);
	public readonly FieldHash Entry085 = new FieldHash(-657178631, 12);
	public readonly FieldHash Entry086 = new FieldHash(-1412640694, 12);
	public readonly FieldHash Entry087 = new FieldHash(-327102247, 7);
	public readonly FieldHash Entry088 = new FieldHash(-441777084, 12);
	public readonly FieldHash Entry089 = new FieldHash(538314318, 12);
	public readonly FieldHash Entry090 = new FieldHash(-1416451519, 7);
	public readonly FieldHash Entry091 = new FieldHash(1791617482, 12);
	public readonly FieldHash Entry092 = new FieldHash(168811736, 12);
	public readonly FieldHash Entry093 = new FieldHash(892027463, 12);
	public readonly FieldHash Entry094 = new FieldHash(245766620, 7);
	public readonly FieldHash Entry095 = new FieldHash(-1463419312, 12);
	/// <summary>
	/// Starts as false. Like sortedFields, it is private, so EnumerateFields never yields it even
	/// though it is declared between public entries.
	/// </summary>
	private bool sortSuppressed;
	public readonly FieldHash Entry096 = new FieldHash(-229073080, 12);
	public readonly FieldHash Entry097 = new FieldHash(601104832, 2);
	public readonly FieldHash Entry098 = new FieldHash(1343401378, 12);
	public readonly FieldHash Entry099 = new FieldHash(-2099299227, 2);
	public readonly FieldHash Entry100 = new FieldHash(-272362025, 12);
	public readonly FieldHash Entry101 = new FieldHash(1089542478, 12);
	public readonly FieldHash Entry102 = new FieldHash(-1943430776, 12);
	public readonly FieldHash Entry103 = new FieldHash(1591820126, 12);
	public readonly FieldHash Entry104 = new FieldHash(-1491793584, 12);
	public readonly FieldHash Entry105 = new FieldHash(-16801771, 12);
	public readonly FieldHash Entry106 = new FieldHash(1302886139, 12);
	public readonly FieldHash Entry107 = new FieldHash(1251823239, 12);
	public readonly FieldHash Entry108 = new FieldHash(-1491615952, 12);
	public readonly FieldHash Entry109 = new FieldHash(-1930575960, 12);
	public readonly FieldHash Entry110 = new FieldHash(-1446045163, 12);
	public readonly FieldHash Entry111 = new FieldHash(1295085290, 10);
	public readonly FieldHash Entry112 = new FieldHash(2094901511, 12);
	public readonly FieldHash Entry113 = new FieldHash(2050158674, 4);
	public readonly FieldHash Entry114 = new FieldHash(1606857703, 2);
	public readonly FieldHash Entry115 = new FieldHash(-1192938573, 12);
	public readonly FieldHash Entry116 = new FieldHash(1484342193, 7);
	public readonly FieldHash Entry117 = new FieldHash(109929756, 6);
	public readonly FieldHash Entry118 = new FieldHash(927696194, 12);
	public readonly FieldHash Entry119 = new FieldHash(107386069, 7);
	public readonly FieldHash Entry120 = new FieldHash(-418248219, 2);
	public readonly FieldHash Entry121 = new FieldHash(-423789760, 12);
	public readonly FieldHash Entry122 = new FieldHash(-1265937406, 6);
	public readonly FieldHash Entry123 = new FieldHash(-1414555731, 12);
	public readonly FieldHash Entry124 = new FieldHash(868759928, 7);
	public readonly FieldHash Entry125 = new FieldHash(246589824, 7);
	public readonly FieldHash Entry126 = new FieldHash(844914580, 12);
	public readonly FieldHash Entry127 = new FieldHash(846822533, 12);
	public readonly FieldHash Entry128 = new FieldHash(1756518967, 12);
	public readonly FieldHash Entry129 = new FieldHash(436358849, 12);
	public readonly FieldHash Entry130 = new FieldHash(1180322410, 12);
	public readonly FieldHash Entry131 = new FieldHash(70004463, 12);
	public readonly FieldHash Entry132 = new FieldHash(618183793, 12);
	public readonly FieldHash Entry133 = new FieldHash(-1409296157, 2);
	public readonly FieldHash Entry134 = new FieldHash(1745768227, 12);
	public readonly FieldHash Entry135 = new FieldHash(-950563140, 6);
	public readonly FieldHash Entry136 = new FieldHash(-883256929, 6);
	public readonly FieldHash Entry137 = new FieldHash(326397387, 12);
	public readonly FieldHash Entry138 = new FieldHash(-1894268450, 7);
	public readonly FieldHash Entry139 = new FieldHash(1350271342, 2);
	public readonly FieldHash Entry140 = new FieldHash(-1968181287, 2);
	public readonly FieldHash Entry141 = new FieldHash(-1041570431, 12);
	public readonly FieldHash Entry142 = new FieldHash(-2062686075, 12);
	public readonly FieldHash Entry143 = new FieldHash(1496287937, 7);
	public readonly FieldHash Entry144 = new FieldHash(-894288957, 12);
	public readonly FieldHash Entry145 = new FieldHash(1146090996, 7);
	public readonly FieldHash Entry146 = new FieldHash(1904979317, 2);
	public readonly FieldHash Entry147 = new FieldHash(-1150742851, 12);
	public readonly FieldHash Entry148 = new FieldHash(-79535188, 12);
	public readonly FieldHash Entry149 = new FieldHash(-163647978, 12);
	public readonly FieldHash Entry150 = new FieldHash(493988294, 11);
	public readonly FieldHash Entry151 = new FieldHash(1141496195, 12);
	public readonly FieldHash Entry152 = new FieldHash(-602331049, 12);
	public readonly FieldHash Entry153 = new FieldHash(1381102456, 12);
	public readonly FieldHash Entry154 = new FieldHash(10137219, 12);
	public readonly FieldHash Entry155 = new FieldHash(2083738064, 0);
	public readonly FieldHash Entry156 = new FieldHash(-1208869022, 12);
	public readonly FieldHash Entry157 = new FieldHash(2132297236, 7);
	public readonly FieldHash Entry158 = new FieldHash(620960533, 0);
	public readonly FieldHash Entry159 = new FieldHash(-381677544, 12);
	public readonly FieldHash Entry160 = new FieldHash(-1826082876, 12);
	public readonly FieldHash Entry161 = new FieldHash(1622256930, 12);
	public readonly FieldHash Entry162 = new FieldHash(-1528768826, 12);
	public readonly FieldHash Entry163 = new FieldHash(53016217, 12);
	public readonly FieldHash Entry164 = new FieldHash(-1323983599, 7);
	public readonly FieldHash Entry165 = new FieldHash(2001192724, 2);
	public readonly FieldHash Entry166 = new FieldHash(-1411757407, 12);
	public readonly FieldHash Entry167 = new FieldHash(594984839, 12);
	public readonly FieldHash Entry168 = new FieldHash(-2074667895, 12);
	public readonly FieldHash Entry169 = new FieldHash(-1462702254, 12);
	public readonly FieldHash Entry170 = new FieldHash(-884475942, 6);
	public readonly FieldHash Entry171 = new FieldHash(-1774953293, 12);
	public readonly FieldHash Entry172 = new FieldHash(-965787428, 12);
	public readonly FieldHash Entry173 = new FieldHash(-1701565363, 12);
	public readonly FieldHash Entry174 = new FieldHash(1586445298, 1);
	public readonly FieldHash Entry175 = new FieldHash(1013644797, 12);
	public readonly FieldHash Entry176 = new FieldHash(334892187, 12);
	public readonly FieldHash Entry177 = new FieldHash(-230585001, 12);
	public readonly FieldHash Entry178 = new FieldHash(-1698558354, 2);
	public readonly FieldHash Entry179 = new FieldHash(1412598904, 12);
	public readonly FieldHash Entry180 = new FieldHash(2060389351, 12);
	public readonly FieldHash Entry181 = new FieldHash(220495653, 7);
	public readonly FieldHash Entry182 = new FieldHash(133516302, 12);
	public readonly FieldHash Entry183 = new FieldHash(-1808245086, 12);
	public readonly FieldHash Entry184 = new FieldHash(-2027180753, 12);
	public readonly FieldHash Entry185 = new FieldHash(1143998794, 7);
	public readonly FieldHash Entry186 = new FieldHash(-183706915, 12);
	public readonly FieldHash Entry187 = new FieldHash(-258539627, 12);
	public readonly FieldHash Entry188 = new FieldHash(419686119, 7);
	public readonly FieldHash Entry189 = new FieldHash(1531003558, 12);
	public readonly FieldHash Entry190 = new FieldHash(1792439917, 12);
	public readonly FieldHash Entry191 = new FieldHash(486648961, 12);
	public readonly FieldHash Entry192 = new FieldHash(1617442622, 7);
	public readonly FieldHash Entry193 = new FieldHash(1917086491, 12);
	public readonly FieldHash Entry194 = new FieldHash(-1867370454, 12);
	public readonly FieldHash Entry195 = new FieldHash(1231211696, 12);
	public readonly FieldHash Entry196 = new FieldHash(-1668119178, 12);
	public readonly FieldHash Entry197 = new FieldHash(1276867226, 12);
	public readonly FieldHash Entry198 = new FieldHash(-778742538, 7);
	public readonly FieldHash Entry199 = new FieldHash(-1924826885, 0);
	public readonly FieldHash Entry200 = new FieldHash(-303196774, 12);
	public readonly FieldHash Entry201 = new FieldHash(-1447743554, 12);
	public readonly FieldHash Entry202 = new FieldHash(-993466100, 12);
	public readonly FieldHash Entry203 = new FieldHash(-858960140, 12);
	public readonly FieldHash Entry204 = new FieldHash(-1417991264, 2);
	public readonly FieldHash Entry205 = new FieldHash(203683505, 12);
	public readonly FieldHash Entry206 = new FieldHash(-316865426, 12);
	public readonly FieldHash Entry207 = new FieldHash(559534536, 7);
	public readonly FieldHash Entry208 = new FieldHash(734447847, 12);
	public readonly FieldHash Entry209 = new FieldHash(-738380208, 12);
	public readonly FieldHash Entry210 = new FieldHash(379686297, 12);
	public readonly FieldHash Entry211 = new FieldHash(959555645, 12);
	public readonly FieldHash Entry212 = new FieldHash(-254829781, 12);
	/// <summary>
	/// Entry213 is the last of 213 public FieldHash fields, which stays below the initial list
	/// capacity of 256 used in GetSortedFields.
	/// </summary>
	public readonly FieldHash Entry213 = new FieldHash(384028116, 12);

	#region Enumerator and Ordering

	/// <summary>
	/// Yields one FieldHash per public instance field of this class, read from this instance.
	/// </summary>
	public IEnumerable<FieldHash> EnumerateFields() {
		var tt = typeof(FieldHashRegistry);
		// Instance, Public and DeclaredOnly together select only the public non-static fields
		// declared directly in this class, which excludes the two private fields. Reflection does
		// not promise declaration order, so callers should not rely on the order of this sequence.
		foreach (var f in tt.GetFields(System.Reflection.BindingFlags.Instance |
										System.Reflection.BindingFlags.Public |
										System.Reflection.BindingFlags.DeclaredOnly)) {
			// The cast requires each selected field to hold a FieldHash, so adding a public
			// instance field of a type that does not convert to FieldHash makes enumeration throw
			// InvalidCastException when that field is reached. Because this is an iterator,
			// nothing runs until the caller starts iterating, and the reflection lookup is
			// repeated on every enumeration.
			yield return (FieldHash)f.GetValue(this);
		}
	}

	public bool IsSortSuppressed() {
		return sortSuppressed;
	}

	public void SetSortSuppressed( bool value ) {
		sortSuppressed = value;
	}

	/// <summary>
	/// Builds the sorted array lazily on the first call and returns the cached array afterwards, so
	/// later calls skip both reflection and sorting.
	/// </summary>
	public FieldHash[] GetSortedFields() {
		// This unlocked check lets every call after the first return without taking the lock.
		if (sortedFields == null) {
			// Locking on this instance makes concurrent first callers wait for a single build
			// instead of each sorting its own copy.
			lock (this) {
				// The second check inside the lock matters for a thread that waited while another
				// thread built the array: it finds the array already set and builds nothing.
				if (sortedFields == null) {
					// With 213 entries and a starting capacity of 256, the list never has to grow
					// while it is being filled.
					var list = new List<FieldHash>(256);
					foreach (var entry in EnumerateFields()) {
						list.Add(entry);
					}
					// Entries are ordered ascending by the CompareTo result of their yx() values.
					// List.Sort is not stable, so entries whose yx() values compare equal can end
					// up in any relative order.
					list.Sort((x, y) => x.yx().CompareTo(y.yx()));
					// The field is assigned only after sorting has finished, so the outer check
					// can never hand out a half-filled or unsorted list.
					sortedFields = list.ToArray();
				}
			}
		}
		// Every caller receives the same array instance, so writing into it changes the order seen
		// by all later callers. SetSortSuppressed does not rebuild or clear this array.
		return sortedFields;
	}

	#endregion
}

// ReSharper restore InconsistentNaming
#pragma warning restore 1591, 0162
