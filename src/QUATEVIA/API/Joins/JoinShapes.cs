/*
 * Declares the generic record shapes that HadControl's joins build. These are a pair with First
 * and Second accessors, plus keys and rows whose member names the query code reads. The type
 * parameters leave each member's type to the use, so one declaration such as Composite can serve
 * as the int, int, string, string, string key for grouping result lines.
 */
namespace QUATEVIA.API.Joins
{
    // The shapes the joins build by position and read by member name. Each is a positional
    // record, so its members come in constructor order and it compares by value, as GroupBy keys
    // and Distinct need.

    internal record JoinedPair<TFirst, TSecond>(TFirst a, TSecond b)
    {
        /// <summary>
        /// These only rename a and b, so equality and deconstruction still go by a and b.
        /// </summary>
        public TFirst First => a;
        public TSecond Second => b;
    }

    internal record KeySextet<T1, T2, T3, T4, T5, T6>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_SEQ, T4 NO_SOUS_SEQ, T5 NO_ENTREE, T6 NO_FACT);

    /// <summary>
    /// This has the same shape as CountedGroup2 apart from the first member's name, so their values
    /// never compare equal to one another.
    /// </summary>
    internal record IntPair<T1, T2>(T1 NO_SEJ, T2 NO_SEQ_SOUSEQ_MAX);

    internal record CountedGroup2<T1, T2>(T1 NO_SEQ_ENT, T2 NO_SEQ_SOUSEQ_MAX);

    internal record GroupSummary<T1, T2, T3>(T1 NO_SEQ_ENT, T2 NO_SEQ, T3 SOUSEQ_MAX);

    internal record GroupRow<T1, T2, T3>(T1 NO_SEJ, T2 NO_SEQ, T3 SOUSEQ_MAX);

    internal record CompositeKey<T1, T2>(T1 NO_SEQ_ENT, T2 NO_SEQ);

    internal record GroupKey2<T1, T2>(T1 NO_SEJ, T2 NO_SEQ);

    internal record CompositeKey2<T1, T2, T3, T4>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_SEQ, T4 NO_SOUS_SEQ);

    internal record ExtendedKey<T1, T2, T3, T4, T5>(T1 NO_SEQ_ENT, T2 NO_SEQ_FACT, T3 NO_ENTREE, T4 NO_SEQ, T5 NO_SOUS_SEQ);

    /// <summary>
    /// The string members compare by value, so two result lines whose NO_SEQ texts are equal but
    /// are separate instances still share one group.
    /// </summary>
    internal record Composite<T1, T2, T3, T4, T5>(T1 NO_SEJ, T2 NO_SEQ_SOUSEQ, T3 NO_SEJ_HAD, T4 NO_SEQ, T5 NO_SOUS_SEQ);

    /// <summary>
    /// Holds a group g together with its DoublonsCount.
    /// </summary>
    internal record CountedGroup<T1, T2>(T1 g, T2 DoublonsCount);

    internal record CodeEntry<T1, T2>(T1 NO_LIG, T2 CODE_ERR);

    internal record CodeBox<T1>(T1 CODE_ERR);

    internal record Boxed<T1>(T1 NO_LIG);

    /// <summary>
    /// Each leg-file line becomes one of these, with a string ID and a string[] LOF. Record
    /// equality compares the array by reference, so two lines holding equal contents in separate
    /// arrays are not equal.
    /// </summary>
    internal record LegLine<T1, T2>(T1 ID, T2 LOF);

    internal record DetailRow<T1, T2, T3, T4, T5, T6, T7, T8>(T1 NO_SEJ, T2 NO_SEQ, T3 NO_SEQ_SOUSEQ, T4 MPP, T5 MPA, T6 IK, T7 AVQ, T8 DP);

    internal record DetailRecord<T1, T2, T3, T4, T5, T6, T7, T8>(T1 NO_SEQ_ENT, T2 NO_SEQ, T3 NO_SEQ_SOUSEQ, T4 MPP, T5 MPA, T6 IK, T7 AVQ, T8 DP);

    internal record ImportRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(T1 NO_SEJ_HAD, T2 NO_SEJ, T3 NO_SEQ_SOUSEQ, T4 IPP, T5 DAT_NAISS, T6 DAT_ENT, T7 MODENT_PROV, T8 DAT_SOR, T9 MODSOR_DEST, T10 DER_SOUS_SEQ);

    internal record ExportRow<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(T1 NO_ENTREE, T2 NO_FACT, T3 NO_SEQ_ENT, T4 NO_SEQ_FACT, T5 NO_SEQ_SOUSEQ, T6 IPP, T7 DAT_NAISS, T8 DAT_ENT, T9 MODENT_PROV, T10 DAT_SOR, T11 MODSOR_DEST, T12 DER_SOUS_SEQ);

    /// <summary>
    /// Code that builds one of these by position must pass all 24 values in this member order.
    /// Swapping two members of the same type compiles, but the value lands under the wrong name.
    /// </summary>
    internal record DetailRecord2<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22, T23, T24>(T1 NO_ENTREE, T2 NO_FACT, T3 NO_SEQ_ENT, T4 NO_SEQ_FACT, T5 NO_SEQ, T6 NO_SOUS_SEQ, T7 NO_SEQ_SOUSEQ, T8 IPP, T9 SEXE, T10 DAT_NAISS, T11 DAT_ENT, T12 MODENT_PROV, T13 DAT_SOR, T14 MODSOR_DEST, T15 DAT_DEB_SEQ, T16 DAT_FIN_SEQ, T17 DAT_DEB_SOUS_SEQ, T18 DAT_FIN_SOUS_SEQ, T19 DER_SOUS_SEQ, T20 MPP, T21 MPA, T22 IK, T23 AVQ, T24 DP);

    /// <summary>
    /// The 22 members must come in this order. NO_SEQ and NO_SOUS_SEQ sit before the combined
    /// NO_SEQ_SOUSEQ, as in the RAPSS line.
    /// </summary>
    internal record FullRecord<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, T17, T18, T19, T20, T21, T22>(T1 NO_SEJ_HAD, T2 NO_SEJ, T3 NO_SEQ, T4 NO_SOUS_SEQ, T5 NO_SEQ_SOUSEQ, T6 IPP, T7 SEXE, T8 DAT_NAISS, T9 DAT_ENT, T10 MODENT_PROV, T11 DAT_SOR, T12 MODSOR_DEST, T13 DAT_DEB_SEQ, T14 DAT_FIN_SEQ, T15 DAT_DEB_SOUS_SEQ, T16 DAT_FIN_SOUS_SEQ, T17 DER_SOUS_SEQ, T18 MPP, T19 MPA, T20 IK, T21 AVQ, T22 DP);
}
