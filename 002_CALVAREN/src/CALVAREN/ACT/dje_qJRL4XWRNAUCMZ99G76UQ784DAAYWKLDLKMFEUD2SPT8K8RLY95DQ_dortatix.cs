/*
 * Builds a lookup table that turns an integer identifier into a pair made of an entry and a
 * delegate for that entry's handler. Every entry comes from a fixed, hand-written list of fields
 * on one source object. The single static method walks the list top to bottom: each block loads a
 * field into a shared local, asks it for its identifier, and adds the pair under that key.
 * Dictionary.Add rejects a key that is already present, so the identifiers of all listed fields
 * must be distinct, and the first repeat ends the build with an exception. The method keeps no
 * state between calls, and the table lives only in a local until it is returned.
 */
namespace CALVAREN.ACT;

using System.Collections.Generic;

internal sealed partial class dje_qJRL4XWRNAUCMZ99G76UQ784DAAYWKLDLKMFEUD2SPT8K8RLY95DQ_dortatix
{
    /// <summary>
    /// Builds the table that maps each entry's numeric identifier to a pair of that entry and its
    /// handler routine. Every entry is read from a field of source and keyed by the value its
    /// dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix method returns. A new
    /// dictionary is built and returned on every call, so callers that want one shared table have
    /// to keep the result themselves. If source is null, the first field read throws
    /// NullReferenceException and nothing is returned. A null entry field throws at the point where
    /// its key is computed.
    /// </summary>
    private static Dictionary<int, dje_zC68GPVVW_dortatix> dje_zY25LUFTEWGDQWXLHEA4MXCVGTKJFD8LZRS_dortatix(dje_qAFF8ERVLWNW4U95GTQXU39YM475LW2YYNNSSQYJQLA2KMNTQ38CQ_dortatix source)
    {
        // Scratch slot for the entry being registered. Each block overwrites it first and never
        // reads it after its own Add. Its declared type is a compile-time rule for the list: every
        // field assigned to it must convert to that type, so a field of some other type cannot
        // enter the table through a copied block.
        dje_qCLPUFB87VCY3A5SERVLYGDYU3KSBX63X2988NNY2ZV7RMRWA4BKQ_dortatix entry;
        // Room for 256 entries is reserved before filling. The blocks below number fewer than
        // that, so the dictionary never enlarges its storage while it is built. A list grown past
        // the reserved size would still work, but the dictionary would then resize partway
        // through.
        Dictionary<int, dje_zC68GPVVW_dortatix> map = new(256);
        // The map is still empty here, so the first registration cannot collide with anything.
        // Every later Add is checked against all keys stored before it. A block's position
        // therefore only decides which of two clashing fields raises the error.
        entry = source.dje_zV3XHCSLJ_dortatix;
        // Add, unlike the indexer, refuses a key that is already present and throws
        // ArgumentException instead of letting a second field silently replace the first. Trace:
        // if this entry reports 7 and some later field also reports 7, the later Add throws, the
        // method exits, and the half-filled map is never returned.
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zV3XHCSLJ_dortatix,
                new(dje_z6JZBE4AS7KW3U2CTUKFP9E59RLM9RRLJMPUM6SVT_dortatix)
            )
        );
        // Each block reads its field twice: once into entry to compute the key, and again as the
        // first argument of the pair. Both reads give the same value unless something assigns to
        // the field in between, such as the identifier call itself. The key always comes from the
        // first read and the stored entry from the second.
        entry = source.dje_z8KU4WC5G_dortatix;
        // Arguments are evaluated left to right, so the key is computed before the pair is built.
        // If the identifier call throws, neither the second field read nor the delegate creation
        // happens. This field then adds nothing to the map before the exception leaves the method.
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z8KU4WC5G_dortatix,
                new(dje_zVFQ8GRVT53YRV7WM2Y6GMF8VHPCXBLBPLVCY7DET_dortatix)
            )
        );
        // The inner new(...) is target-typed to the pair's second constructor parameter and turns
        // the method group into a delegate. This builder is static, so the named handler has to be
        // a static method whose parameters and return type fit that delegate type. A mismatch is a
        // compile error here rather than a failure when the handler is later called.
        entry = source.dje_zX5N252HQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zX5N252HQ_dortatix,
                new(dje_z93XHYWKVCNEFPCJNBHWGPEW5K7WGD3ZAT7ZUUJ7X65MWG7A_dortatix)
            )
        );
        // The delegate creation expression makes a new delegate each time it runs, so two tables
        // built by separate calls hold different delegate objects for the same handler. Those
        // delegates still compare equal, because equality for a delegate bound to a static method
        // depends only on the method.
        entry = source.dje_zNEY97QDQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zNEY97QDQ_dortatix,
                new(dje_zVDBQ3TVF2P5YQA4S5DHYTJE4UAD7T79QUA_dortatix)
            )
        );
        // The code puts no range on identifiers. Zero, negative numbers, int.MinValue and
        // int.MaxValue are all valid dictionary keys, so whatever this call returns is accepted as
        // long as no earlier block produced the same number.
        entry = source.dje_z9R3E72K4_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z9R3E72K4_dortatix,
                new(dje_zU7BY22DN8TKWXBKE27S3LY7H4DMQ_dortatix)
            )
        );
        // The identifier is asked for afresh on every build, so its value at build time is what
        // counts. If the method computes its result rather than returning a stored number, a
        // change in that result between builds moves this entry to a different key in the next
        // table.
        entry = source.dje_z57YJK7RF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z57YJK7RF_dortatix,
                new(dje_zQ8LLTBFUSXSZY8RYXU43GWB73NR4HJ4A3Q_dortatix)
            )
        );
        // No block reads the map or another block's key, so the blocks depend on one another only
        // through side effects of the identifier calls. Without such effects, reordering blocks
        // changes nothing in a successful build. It only changes which block throws first when
        // identifiers clash or a field fails.
        entry = source.dje_zNXUVDFXW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zNXUVDFXW_dortatix,
                new(dje_zEN39AF9HTSZNZF5RS7WZ4952FPAPXA6E6X_dortatix)
            )
        );
        // Trace with made-up numbers: suppose this field's entry reports 42. The map then gains
        // key 42, whose value pairs this field's entry with a delegate for the handler named
        // below. A later lookup of 42 returns exactly that pair, while a lookup of 43 finds
        // nothing unless some other field reported 43.
        entry = source.dje_zNC499TF6_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zNC499TF6_dortatix,
                new(dje_zTC3YADFN7QCR3TD6AAUVKPM8ZXRQTG5ZSA_dortatix)
            )
        );
        // This table has no fallback for a number that no field produced. The dictionary indexer
        // throws KeyNotFoundException for it and TryGetValue returns false, so callers decide how
        // unknown identifiers are handled.
        entry = source.dje_zQL6DEE3N_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zQL6DEE3N_dortatix,
                new(dje_z66NXSZRHYKDM68SYHR98EYSWS96A_dortatix)
            )
        );
        // Suppose two fields of source hold the same entry and its identifier returns the same
        // number each time. Both blocks then produce the same key, and the second of them throws
        // at Add. The table cannot register one entry under two handlers.
        entry = source.dje_zXVM5HDW8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zXVM5HDW8_dortatix,
                new(dje_z5FP7YLSDTZW9DHVYNS8FSF4H9RZDRTBKYZ_dortatix)
            )
        );
        // The method catches no exceptions. Whatever the field read, the identifier call, the
        // delegate creation or the pair constructor throws goes to the caller unchanged. The local
        // map, already holding the earlier registrations, is simply abandoned.
        entry = source.dje_zZ56X92L4_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zZ56X92L4_dortatix,
                new(dje_zKJ2P4VQ9V5ERA9ZGGEFKYB4UK6LA_dortatix)
            )
        );
        // Only fields that have a block here are registered, because the method lists them by hand
        // and finds fields of source in no other way. A field added to source without a matching
        // block will not appear in the table, and a lookup by its identifier fails.
        entry = source.dje_zZBWYA6E3_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zZBWYA6E3_dortatix,
                new(dje_zXTVSY5KD3UZJBLTWL4TFRT293EVKB8CN5RL9W6PY_dortatix)
            )
        );
        // Removing a block removes only that field's key. The other registrations are unaffected,
        // since no block relies on the position or key of another.
        entry = source.dje_zAAVKCNA2_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zAAVKCNA2_dortatix,
                new(dje_zA9HW7RFDK2X8CLKK27HYUYPM2LK9ZJ7XDG65HAMMAQJD3UA_dortatix)
            )
        );
        // The handler in this pair is bound by name at compile time. Renaming or deleting the
        // handler breaks compilation at this block, which keeps the list and the set of handlers
        // in step.
        entry = source.dje_zZQ6295JY_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zZQ6295JY_dortatix,
                new(dje_zWTMDUFN5MXK4UMGCT6UDNCQYGZD2WNUVUJSS9GU9_dortatix)
            )
        );
        // Because the entry is stored in the pair, one lookup by key yields both the object and
        // its delegate together, with no further read of source.
        entry = source.dje_zFGN4WS76_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zFGN4WS76_dortatix,
                new(dje_zZW7SAZRY2GPUWRSFARU57TH3FYV33DJRPC3X6C43GXHATZQ_dortatix)
            )
        );
        // Some blocks, like this one, span several lines, and many later ones fit on one line. The
        // layout is only formatting: both shapes perform the same three steps in the same order.
        entry = source.dje_zFV73DQGU_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zFV73DQGU_dortatix,
                new(dje_zZ3HVWXQE5QQ5WYY5S2LX554ZS4LQ_dortatix)
            )
        );
        // A key depends only on what this field's entry reports, not on the field's name or its
        // place in the list. Two differently named fields can therefore still clash if their
        // entries report the same number.
        entry = source.dje_zTCSHBNMP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zTCSHBNMP_dortatix,
                new(dje_zTZY5KCA5G4E4G7ARW59AQHTEQ5RV7QVXDM8WB2N64CUWYUZ_dortatix)
            )
        );
        // By now the map already holds every earlier registration. If this Add throws, those
        // registrations are lost with it, because the method returns no partial result.
        entry = source.dje_zVNDC36UA_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zVNDC36UA_dortatix,
                new(dje_zDRWBJX35TZMPV35M5HHM4YVT5ULZE7ND34GWFRQY_dortatix)
            )
        );
        // The delegate stored here is invoked by whoever reads the table, not by this method.
        // Building the table never runs a handler, so no handler's side effects can happen during
        // construction.
        entry = source.dje_zFWPCX48R_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zFWPCX48R_dortatix,
                new(dje_zSZLVY7UK2DJ9ZUZVY8H7PTQ3LGQ3SLVQHW_dortatix)
            )
        );
        // By the time the build reaches this block, source has already been read many times. A
        // failure here therefore comes from this field's value, its identifier call or the pair
        // construction, not from source itself.
        entry = source.dje_z8ETA4X43_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z8ETA4X43_dortatix,
                new(dje_zMPRLXUE9U4XWSYYEFVLW876PVVXB6BW9J6YP25E25Z6ZQLM8MMXZZ_dortatix)
            )
        );
        // Reassigning entry here does not affect the previous block's registration, because that
        // pair already holds its own first argument, taken from its own field read.
        entry = source.dje_zS3CTR78X_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zS3CTR78X_dortatix,
                new(dje_z5MSJLMQYSRNVXKAPF536JW25RFEU7FA75CMZF9P5_dortatix)
            )
        );
        entry = source.dje_z7SUXNR8E_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z7SUXNR8E_dortatix,
                new(dje_zG5VBQ26NWWHJFTHE3WZJU6FQ9GTFBG36HWEB6GYBGZE9NSA_dortatix)
            )
        );
        // Clash between neighbours, with made-up numbers: if the previous block's entry reported
        // 15 and this one also reports 15, this Add throws. The earlier pair under 15 is then
        // discarded along with the rest of the map, and no table with either mapping reaches the
        // caller.
        entry = source.dje_z938CSK8K_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z938CSK8K_dortatix,
                new(dje_zK3Y4XPKH88FCBYYFCBYGGQ33WRJQ_dortatix)
            )
        );
        // Zero gets no special treatment. If this entry reported 0, the map would hold key 0 like
        // any other number, and a caller looking up 0 would get this field's pair.
        entry = source.dje_zRTK4D2XU_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRTK4D2XU_dortatix,
                new(dje_zJHAF3SV6XMJMKSGCB6YVW28Q7NQFCHTEHNEE4WRZJXSQVK2_dortatix)
            )
        );
        // A negative identifier, say -3, is stored as -3. The code does not reject, shift or mask
        // it, so callers look up exactly the number the entry reported.
        entry = source.dje_zJLSKQ7Q5_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zJLSKQ7Q5_dortatix,
                new(dje_zRH5SQ5RU2YEDTEPTKNFDMYPJTQDZUBANSRN55CY4DMD32T3WL7W2Q_dortatix)
            )
        );
        // In this block the key and the descriptor stored in the pair come from the same field.
        // A lookup by this key gets back the descriptor read from that field.
        entry = source.dje_zXSCA53TL_dortatix;
        // This Add is checked against the keys of every block above it. With so many registrations
        // already stored, a clash found here may involve a field much earlier in the list.
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zXSCA53TL_dortatix,
                new(dje_zJUU9XZKPM2N49S3PYHDFVVZFRRU3KNTWZTASWZAH_dortatix)
            )
        );
        // The dictionary is created inside this method and never stored in a field, so two builds
        // share no keys. A clash can only arise within one build's list, never across separate
        // calls.
        entry = source.dje_zUAZZLD5N_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zUAZZLD5N_dortatix,
                new(dje_z6EVLRR8MWHX3RKH5K4D87ZKFGN3QTNE8W3_dortatix)
            )
        );
        entry = source.dje_z2L27WQ7A_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z2L27WQ7A_dortatix,
                new(dje_zYYYQFTEKZZJHDYUAXQEK87T6LDZ7H2M5XC4XHG4E_dortatix)
            )
        );
        entry = source.dje_zUJ8SWKPW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zUJ8SWKPW_dortatix,
                new(dje_z75ZQD3BTVZZJP7HZKXXZ5Q9SE3FHA3MPHM4C7QF8_dortatix)
            )
        );
        entry = source.dje_zAHXFBMVF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zAHXFBMVF_dortatix,
                new(dje_z6JQ3VW9Y8SVDS87YTH37M2FVAK69VLDC3S_dortatix)
            )
        );
        // The pair constructor receives the field's value and the new delegate. Any checks it
        // performs on them run here, after this field's key has already been computed and before
        // the Add stores anything.
        entry = source.dje_z4UBVZQGH_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z4UBVZQGH_dortatix,
                new(dje_zUJKWLKA8S86QQ3UW5MFBFQ27N6678H2R86JMWWZMTJNXFMQ_dortatix)
            )
        );
        entry = source.dje_zLT2ZWCM3_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zLT2ZWCM3_dortatix,
                new(dje_zLULLU28ZYG2FSMAXPMX6CQXG29P47V2S3S_dortatix)
            )
        );
        // The delegate built from a static method has no target object, so it holds no reference
        // to source or to entry. The only per-entry value stored next to the handler is the pair's
        // first element.
        entry = source.dje_z74C3NXS5_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z74C3NXS5_dortatix,
                new(dje_zVAAJZVB67PH6SLSCDDHVZ_dortatix)
            )
        );
        entry = source.dje_zCX55822Y_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zCX55822Y_dortatix,
                new(dje_zDFE85M3DY74BGBCCKR5CBY4D396QUKFLAHGGQ7QNR5KPMYZ_dortatix)
            )
        );
        entry = source.dje_zAA7TQMY7_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zAA7TQMY7_dortatix,
                new(dje_zWDVVYJSV5EAULJDURYTTLHYFF46B5CXKNKASL3SYLCJ6ARMMDXT4Q_dortatix)
            )
        );
        // Nothing links a handler to its entry except being written in the same block. If two
        // handlers with matching signatures swapped blocks, the code would still compile, and each
        // identifier would then lead to the other handler.
        entry = source.dje_z8LMNLK7A_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z8LMNLK7A_dortatix,
                new(dje_z9V35WYXS9TAM57YHRXV452QPEDNA_dortatix)
            )
        );
        entry = source.dje_zH2G8FQ4L_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zH2G8FQ4L_dortatix,
                new(dje_zZLLTFMU3NX4F7B5LFQS5LRWT35KRTQEZXB2R68PFAKYCFJKBV5Y5X_dortatix)
            )
        );
        entry = source.dje_zMHPX69JD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zMHPX69JD_dortatix,
                new(dje_zATP384453ZFF2BEQGMMVJYK7DKGQJMD8ZFN4F5JC_dortatix)
            )
        );
        entry = source.dje_zTX7E7YQP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zTX7E7YQP_dortatix,
                new(dje_zUC37KS28HSZEK5ZYGFU423XAKDDEUE5JVQ_dortatix)
            )
        );
        // The pair for this key is fixed when the build runs. Assigning a different value to this
        // field of source afterwards does not change a table that is already built, since the pair
        // holds what was read during the build.
        entry = source.dje_zR9UTN7VZ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zR9UTN7VZ_dortatix,
                new(dje_z2JQ9NR89A6X6DMQASAPZ9TA73Y43283YLVRPKEF6_dortatix)
            )
        );
        entry = source.dje_zVPL5T3B9_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zVPL5T3B9_dortatix,
                new(dje_zQJN3M6W35AV5JQXAE4Y6VDU5WWLQ_dortatix)
            )
        );
        entry = source.dje_zRLZTR3BJ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRLZTR3BJ_dortatix,
                new(dje_z2A7C3SNYLYJHNCUZ5H5XYW36K7H9YJ745KNG5KFVNZ2CW5P6PJWT5_dortatix)
            )
        );
        entry = source.dje_zCYS9ZWTX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zCYS9ZWTX_dortatix,
                new(dje_zUA5ZDVWSX5GZQU8HV6JMV6HYT2HAB6BFRG5H8L2R_dortatix)
            )
        );
        entry = source.dje_zB33GMV7N_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zB33GMV7N_dortatix,
                new(dje_zE34EJHFRMXZAZF7NXVCF3Y6MVHFQ_dortatix)
            )
        );
        entry = source.dje_zQS5U783F_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zQS5U783F_dortatix,
                new(dje_z8FFE8L74DKMGLAAXGZPJ6QYUFRVPTKL2VX_dortatix)
            )
        );
        entry = source.dje_zZFT4LLGN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zZFT4LLGN_dortatix,
                new(dje_z73KT24C9QP42R7A57ZVZ6BMVYAP3KKUGL3_dortatix)
            )
        );
        entry = source.dje_zRAJJPHHK_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRAJJPHHK_dortatix,
                new(dje_zXP5AFJRTB2EUK6QEPS6FBMVLJBLA_dortatix)
            )
        );
        // Each registration costs one identifier call and one hash insertion. With capacity
        // reserved up front the build never rehashes, so its time grows with the number of blocks
        // and with whatever the identifier calls themselves do.
        entry = source.dje_z2PDZQWE9_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z2PDZQWE9_dortatix,
                new(dje_z6GGH4A7CXB3Z6TZXYZCSLMRZV7SEZZDL6S_dortatix)
            )
        );
        entry = source.dje_zRKNXXYRR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRKNXXYRR_dortatix,
                new(dje_z8PMBHTRW7H8P5HFLMA5SWVQJQZYXDWVWUZ_dortatix)
            )
        );
        entry = source.dje_zMH5XGY8E_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zMH5XGY8E_dortatix,
                new(dje_z476GFDPSRLPURMEENTX5N74CX33LZKTQAEDL4M2KHEKL6G2_dortatix)
            )
        );
        entry = source.dje_zU8FDTAXZ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zU8FDTAXZ_dortatix,
                new(dje_zNTT63DS4QTWCU85T5X6XV_dortatix)
            )
        );
        // In a successful build every block's identifier is distinct and each Add stores one pair.
        // The returned map's Count therefore equals the number of blocks, with one key per listed
        // field.
        entry = source.dje_zSMCEH26H_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zSMCEH26H_dortatix,
                new(dje_zG6VRR3396YHHP23XL65DTQTAJRUKS2MJQENJ56GJUVWBY9U5RKBCC_dortatix)
            )
        );
        // From here on many registrations sit on one line. They are built from the same second
        // read of the field and the same kind of target-typed delegate as the multi-line blocks
        // above.
        entry = source.dje_zM54LRJHG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zM54LRJHG_dortatix, new(dje_zGC2XBRPQTEXA5LQ4EQKQJG7LMQCA_dortatix))
        );
        entry = source.dje_zM47L2A6T_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zM47L2A6T_dortatix, new(dje_zDV3DF8542FZEA34MSLHBKFMNR27A_dortatix))
        );
        entry = source.dje_zMG83BH23_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zMG83BH23_dortatix, new(dje_zMNHLPV4QZUJK8TQ98LL4LU7RLDBMZGVSK2_dortatix))
        );
        entry = source.dje_zJ9KRFFG9_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zJ9KRFFG9_dortatix,
                new(dje_zAJAFSV4573WHU7FDACCZ6M4SHWCPLXJSXMEQ78E6FEYSWQ9VKSMXA_dortatix)
            )
        );
        entry = source.dje_zD6T8KNW2_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zD6T8KNW2_dortatix, new(dje_z9YP2TB7VEC8H5YGYKAV75UAEYUX2BQ9YL3_dortatix))
        );
        entry = source.dje_z6LE6QFL8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6LE6QFL8_dortatix, new(dje_z9LKFSZQL6JYPS6TLXGL5PYWU5E9M46AJB3_dortatix))
        );
        entry = source.dje_z3Z8UUV6D_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3Z8UUV6D_dortatix, new(dje_zYUM72DHQTNZ7JXQ9GKNG7DUNHB8Q_dortatix))
        );
        entry = source.dje_zGRYTAE9U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zGRYTAE9U_dortatix, new(dje_zL983NFAZ4972LETCA8NKWN4SK3FA_dortatix))
        );
        entry = source.dje_z2UKRCEA4_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z2UKRCEA4_dortatix, new(dje_zPK32KMTAEA582G7CUJBEWWBS8F5YLY2LZA_dortatix))
        );
        entry = source.dje_zYU3MJEPG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zYU3MJEPG_dortatix, new(dje_zYWV2JTYHJAJA8DSYHYRW89WWGNFPWPTTJM7ZF9ZD_dortatix))
        );
        entry = source.dje_zEADRH5EP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zEADRH5EP_dortatix, new(dje_zSXCCJQUAABVPHXCFPBTPHGX2P24W7ZNSZA_dortatix))
        );
        // Fields are read one at a time across the whole method, so the build does not take a
        // single snapshot of source. If another thread reassigned fields of source during a build,
        // the table could mix values read at different moments.
        entry = source.dje_zRTY927Q5_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRTY927Q5_dortatix, new(dje_zLV5ATYDHNSBSYWHCW4FFXTHUCQGN8B3GAWTMW5EGB9QVW8A_dortatix))
        );
        entry = source.dje_zWJ9X7DYQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zWJ9X7DYQ_dortatix, new(dje_zB32W2P7TCSDH4SAATL6SNXE7VELQ_dortatix))
        );
        entry = source.dje_zLSP7KUQG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zLSP7KUQG_dortatix, new(dje_z4WRDZXZJFSB875JB88HLRGD9ZV4URJKVNQ_dortatix))
        );
        entry = source.dje_zPY5JP7WH_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zPY5JP7WH_dortatix,
                new(dje_zMBWRE697R5W53BNVC4QU9S7YDMSK5RB6DNX8LTAK6RXQARTVVCQMQ_dortatix)
            )
        );
        entry = source.dje_zRWBV9N48_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRWBV9N48_dortatix,
                new(dje_zNBNJJUWV5DYQU646J8L5RKN8RAUXQ9TCVUB4J76L_dortatix)
            )
        );
        entry = source.dje_z5B85RUZP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5B85RUZP_dortatix, new(dje_zZZPU2XJB3ZLUFSX3ZDUG4SFX2XRFTEF4MX_dortatix))
        );
        entry = source.dje_zR9FBZK6K_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zR9FBZK6K_dortatix, new(dje_zMV45ZZJHLYYCT7TRFCMT2LE2576K4ZBWB8YDTEHE_dortatix))
        );
        entry = source.dje_zB3ZSY5A3_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zB3ZSY5A3_dortatix, new(dje_z47WA86ZCYTXC4SHXKR8GT2X7EVY95VY55LT6ZGXYMCPMM6A_dortatix))
        );
        // The returned map is an ordinary Dictionary with no locking. Many threads may read it at
        // once while nobody changes it, but a caller that adds or removes keys while others read
        // needs its own synchronisation.
        entry = source.dje_z4GEVCCH8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z4GEVCCH8_dortatix,
                new(dje_z5ML458ELAZYWZ7BHCYDJBXKN2HYFS739F2XCYS58_dortatix)
            )
        );
        entry = source.dje_z6D6ACDY7_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6D6ACDY7_dortatix, new(dje_zAZDU48D4T55VVEKWE8HLPPNP5W4TCR929X27TNMC_dortatix))
        );
        entry = source.dje_z5KHN7DFD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5KHN7DFD_dortatix, new(dje_zJYVUNWNABWYG8E9YP3RDPN4WBRFJE4GJJRT26FB2YTZNHSA2K8NBC_dortatix))
        );
        entry = source.dje_zXGK2JRWN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zXGK2JRWN_dortatix, new(dje_z8W22N7WHMMKKT5ZDMCQ9RTFMM7DKBNPLREYTWRURGEPZE22_dortatix))
        );
        entry = source.dje_z6U22NYET_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6U22NYET_dortatix, new(dje_zMACEB8RRTJRYXFKBWXQE3_dortatix))
        );
        entry = source.dje_zSWDXM8FT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zSWDXM8FT_dortatix, new(dje_zUDJCD9L3YA237JPXH2XR8Y5T2JZA_dortatix))
        );
        entry = source.dje_zNWUJ9T8U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zNWUJ9T8U_dortatix, new(dje_zQ9JCJ5SHNDY9RRAU67QQQSR6DJX8XWBQN4TUE7TN_dortatix))
        );
        entry = source.dje_z82B7CNQP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z82B7CNQP_dortatix, new(dje_z65Z6NB6Y9XGFGY9Y9CW3E2VFT7GA_dortatix))
        );
        entry = source.dje_zAYS4WKD9_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAYS4WKD9_dortatix, new(dje_zQ5CPQJJ4NXD4QUQ3LD95WNM3QXYZP4B25TVTSGFG_dortatix))
        );
        // Lookup trace with made-up numbers: if this entry reports 118, TryGetValue(118, out var
        // pair) on the built table returns true with this field's entry and handler.
        // TryGetValue(119) returns false unless some other block reported 119.
        entry = source.dje_zCAA6BUHA_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zCAA6BUHA_dortatix,
                new(dje_zSKVPL7RXZBC26SM5NKE75M2B62H55V8C8MM2S2FY35VKLSZ_dortatix)
            )
        );
        entry = source.dje_zXSJMM7VW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zXSJMM7VW_dortatix, new(dje_zXF9R73HZH2QGMK3NAJSGQXEJLN67VVMFQQ_dortatix))
        );
        entry = source.dje_zH87ZSJ58_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zH87ZSJ58_dortatix, new(dje_zUC5BBQXR4X389P6BRKX6NBL5R5F3S6LFGC5BHF2N78G659UVH5L9V_dortatix))
        );
        entry = source.dje_zAZMQ4D2H_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAZMQ4D2H_dortatix, new(dje_z3WKTGU84AJ7B5T5EJSLYCKAC9LPA_dortatix))
        );
        entry = source.dje_zTBXTMEE9_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zTBXTMEE9_dortatix, new(dje_z5957YBBNNJ94ZT5WWL6S3BSLRUDS8WZCAX_dortatix))
        );
        entry = source.dje_zXBPGMXQF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zXBPGMXQF_dortatix, new(dje_z68EZ9VR7EW8YNMJCW3L99XG3Z5S3W5BQGCYQH6PGQ9JGTR8SKT3CQ_dortatix))
        );
        // The finished table keeps no order of its own; it is a Dictionary keyed by number. A
        // caller that needs the written order of these blocks cannot take it from this map's keys.
        entry = source.dje_zM77RUJUC_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zM77RUJUC_dortatix, new(dje_z9CGEXSJ35RSM59ERV7DE57GADXHA2WFMDB3NMQCCZNWKLXQ_dortatix))
        );
        entry = source.dje_zFM7JT9BT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zFM7JT9BT_dortatix, new(dje_z22DAEKAWVGXPT4BCYTCY28J3VMG82VMZZS_dortatix))
        );
        entry = source.dje_z2PHGA3RG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z2PHGA3RG_dortatix, new(dje_z337RZ3Y76LWFFJNFQEAWRHDPDGX28977CT72Y9ZG_dortatix))
        );
        entry = source.dje_zDDVZ6C2P_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zDDVZ6C2P_dortatix, new(dje_zXWQPZ5JR5WBMH7HNGF8WWR5AVDQATAMBU7YMV48M_dortatix))
        );
        entry = source.dje_zJ82VG8HW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zJ82VG8HW_dortatix, new(dje_zB5MUGN4V78H9NXLLEHY57GJT6CDQ9ML42X_dortatix))
        );
        entry = source.dje_zABFBRSPB_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zABFBRSPB_dortatix, new(dje_zE3XF2PYP36V8D3B5A5YU3P34V98Q_dortatix))
        );
        entry = source.dje_zEDSKPXR8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zEDSKPXR8_dortatix, new(dje_zFENMSJ6HYT45A4SXF3P2NVZ7LFHVLXWWY3EXR5YZ_dortatix))
        );
        // If this entry's identifier method has side effects, they run once per build at this
        // point in the sequence. They come after every earlier block's identifier call and before
        // every later one's.
        entry = source.dje_z6W7YHS8X_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z6W7YHS8X_dortatix,
                new(dje_z8UEH4U7F5LREWW4D2FXWJPC8SNV7NBLGB7CCZ5DKKS4NDP6M86G8D_dortatix)
            )
        );
        entry = source.dje_zDG9LZDVK_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zDG9LZDVK_dortatix, new(dje_zUBW488K8H2VYQJ8WEKJE7VZ7VRU7L5WN44SS3GE5TEGR5NLAMBJ3Q_dortatix))
        );
        entry = source.dje_zBELQ9YPP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zBELQ9YPP_dortatix, new(dje_zZP2WQYNWP9K9D73EKMSYYTFSWXLECC8NMHEBCW5K_dortatix))
        );
        entry = source.dje_zBUU7WP2Q_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zBUU7WP2Q_dortatix,
                new(dje_z6YMQ8K33FZDLKD28ESA9P9KY6N7RSK5YQCX74EKJVZFR9NZ_dortatix)
            )
        );
        entry = source.dje_zJDGCM838_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zJDGCM838_dortatix, new(dje_zSCDRTSKNB4SE2SYPCYJE5M7BYGFQ_dortatix))
        );
        entry = source.dje_zNT6UY6CQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zNT6UY6CQ_dortatix, new(dje_z3HBA5BH2G8KZYMSH6VLPSZBNK9UDA9MV2FNNP6AJWTD6C8Q_dortatix))
        );
        entry = source.dje_z6RD2ZRVR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6RD2ZRVR_dortatix, new(dje_z3MGR6L6NHLMYQM5RL7P2PR6TX65YEJU5KERZ6T2UK2F8H4Z_dortatix))
        );
        // This field is registered like the others, keyed by its own entry's identifier and
        // paired with its own handler.
        entry = source.dje_zAUAW33LX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAUAW33LX_dortatix, new(dje_zWA2Z2WZYYV7X7A2JDNK4YYM3Y2LFR8V8MSMV92P2_dortatix))
        );
        // Clashes are found however far apart the blocks are. If the very first block's entry and
        // this one both reported 1, the first Add succeeds and this one throws, after all the
        // registrations in between were made and then discarded.
        entry = source.dje_z7WDXYEX8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z7WDXYEX8_dortatix, new(dje_zVMXZSMJNWFSD747JHVQRXMKAQ83BB2DE6Q_dortatix))
        );
        entry = source.dje_zRJG7JQLR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRJG7JQLR_dortatix, new(dje_zZ4CJD4463799YVM62EUBW55RARTSNCMWUZBLZKPFRKXHKZQ_dortatix))
        );
        entry = source.dje_zEZHRG7RG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zEZHRG7RG_dortatix, new(dje_z4HJB6MJL9RT3K6SHNK443GYZ8N54MMD8MX_dortatix))
        );
        entry = source.dje_z6S5Q6RRR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6S5Q6RRR_dortatix, new(dje_zMAU7LZX3XGPCS2MKRJM9H5QDDJZEXQC6Z2_dortatix))
        );
        entry = source.dje_zH9A2TR8A_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zH9A2TR8A_dortatix, new(dje_z8GX6WGVENR2M9RWTCUN7ENR5E32Q_dortatix))
        );
        entry = source.dje_zPG74P3SH_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zPG74P3SH_dortatix, new(dje_zPNSXXEBTEUDQEDNNUF5ECDYNABRS7WCLJ3_dortatix))
        );
        entry = source.dje_zU2D4F7SW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zU2D4F7SW_dortatix, new(dje_zH84CVYSQXCP539D3RXN3UULJMGJQ_dortatix))
        );
        // The key type is int, the same as the identifier's result. What the call returns is
        // stored directly, with no conversion, truncation or overflow between the reported value
        // and the key.
        entry = source.dje_z9HSPZXQP_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z9HSPZXQP_dortatix,
                new(dje_z9Q6DUT2Y36S5SHEHY7FQFE697RH677D6K66YV8V5XSKNY6Z_dortatix)
            )
        );
        entry = source.dje_zXRSZMG9J_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zXRSZMG9J_dortatix,
                new(dje_zLQE3M3S9AEDP6R9FFE5357TUZ79KWR9HSQ4KYGJ5NLGRFZH7S9GHV_dortatix)
            )
        );
        entry = source.dje_zM8RKQ9LU_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zM8RKQ9LU_dortatix, new(dje_z45HB8P6BFJXCLQUBY8FBV3FJPL7Z7JV9FQKEKHTZ_dortatix))
        );
        entry = source.dje_zF3ZH3FS8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zF3ZH3FS8_dortatix, new(dje_z48LC6T2C3B3ZM38WHJYNR26FAMZ825Z2J228PNFV_dortatix))
        );
        entry = source.dje_z6CZJW3DL_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6CZJW3DL_dortatix, new(dje_zL7L2WSV9EPW23R9564N3DPSYJFQK5DDREVX98FXB7E2GULZ_dortatix))
        );
        entry = source.dje_z59Q38GS8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z59Q38GS8_dortatix, new(dje_zNK8BTG3PMECX74TP9WF3UATX58YVPVQ9FW_dortatix))
        );
        entry = source.dje_zWFHG2TRG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zWFHG2TRG_dortatix, new(dje_zBSZJVRGEFQLJ8JUNGQ4S7KF9KBLTPKPLSN833PJA_dortatix))
        );
        entry = source.dje_z8N5VB5K5_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z8N5VB5K5_dortatix, new(dje_zRXSNPD2VCVQ3N5XS8GUE9A33LXZMBXHYB4YVNGJV_dortatix))
        );
        // Swapping this block's handler for another existing one keeps the key the same. Only the
        // delegate in the pair changes, because the key comes solely from the entry.
        entry = source.dje_zU447FCMC_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zU447FCMC_dortatix,
                new(dje_zH2CXKJNZYFGLXYAW5VYB6TSX8MBA43VHNMT6E5FMDVXY2GPPPNBE5_dortatix)
            )
        );
        entry = source.dje_z99XATWT5_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z99XATWT5_dortatix, new(dje_zUFMRB3MLNKJ48NPPJP2AJTX5VE4FCUXS6X_dortatix))
        );
        entry = source.dje_zRWA4J25M_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRWA4J25M_dortatix, new(dje_zKD6MVKJY59STMGDKD4PXF_dortatix))
        );
        entry = source.dje_zLCVX5GH8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zLCVX5GH8_dortatix, new(dje_z5RNPZCNZQK5UY95R88VVBB5AS5SA_dortatix))
        );
        entry = source.dje_zRVDXD9TX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRVDXD9TX_dortatix,
                new(dje_zXYFWS4LFJTPJYEQGMLR6EEZMU2LA_dortatix)
            )
        );
        entry = source.dje_zSDMG2VGX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zSDMG2VGX_dortatix, new(dje_zD2WCSEZ6NEWXWH25L65WDHDMFG8A_dortatix))
        );
        entry = source.dje_z4SPZYSK4_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z4SPZYSK4_dortatix,
                new(dje_zQGCGHGJ849RV8PJK4X3VUQGWNN5MUNHWE579KYEF_dortatix)
            )
        );
        // The delegate is made from the method name alone and captures nothing. Any information
        // the handler needs about its entry is not bound here; the only per-entry value kept with
        // it is the pair's first element.
        entry = source.dje_z6H2C6V24_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z6H2C6V24_dortatix,
                new(dje_zX7GF8YNVB3532WHMQQUDTZT73ZKEEHJT88B8QVUWF6ZH4EQ_dortatix)
            )
        );
        entry = source.dje_zHPAHYJH8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zHPAHYJH8_dortatix, new(dje_zEKUUHYYDFY8RLCNE88MNNNK4J66A_dortatix))
        );
        entry = source.dje_z8YNKRR8U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z8YNKRR8U_dortatix, new(dje_zLTGJ75GTXT9TSC5GC9Y7ZH93GF7UYZ7FZA_dortatix))
        );
        entry = source.dje_zKDV9QDE8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zKDV9QDE8_dortatix, new(dje_zC25E7F4U6USV483RTSGPSXFPLVAA_dortatix))
        );
        entry = source.dje_zNCPXQL9W_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zNCPXQL9W_dortatix, new(dje_z7NZWP94XN7UQX5DMNPWTE6VG2YCRXEKU2WSZ2WCP2H5T7AA_dortatix))
        );
        entry = source.dje_zRMKJYPUM_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRMKJYPUM_dortatix,
                new(dje_zQXPFTXLBWNSJCSBPMRL7E6DZTH8BFCLGB2PBR6Z3_dortatix)
            )
        );
        entry = source.dje_zMU4FVJUD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zMU4FVJUD_dortatix, new(dje_zAUZDTK2U3VC6QGBYWWBFR_dortatix))
        );
        // Keys are compared by integer value with the default comparer. Two entries whose
        // identifiers are equal numbers clash even if the entries themselves differ in every other
        // respect.
        entry = source.dje_z3L79LQHB_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3L79LQHB_dortatix, new(dje_zAUFYY7PWV5XT5DYHXDS7UYZTXJPRG6XY82_dortatix))
        );
        entry = source.dje_zA3S7VC9U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zA3S7VC9U_dortatix, new(dje_zD9H6HRJTJAHRA7QGSRMY8Z2BX3MUBNP4H2TXWDFK4YKCGGQ_dortatix))
        );
        entry = source.dje_z6K7YRPGF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z6K7YRPGF_dortatix, new(dje_z5DVPZZE4NQNKMCSREYRC4NSEJPYAQD2VRCS889DC_dortatix))
        );
        entry = source.dje_z5JGMLP24_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5JGMLP24_dortatix, new(dje_zY6RUQLLQM5DHUEM8A2V4TFBGDVEFQGKHNX_dortatix))
        );
        entry = source.dje_zSGYXFMVZ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zSGYXFMVZ_dortatix, new(dje_z347RWSC33WF58L6PGJZKTV6VU5LBBW9GM5LS96UR_dortatix))
        );
        entry = source.dje_zZEBF7T4P_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zZEBF7T4P_dortatix, new(dje_zUGD2BPJ3XQHZRWYYQ7D4WGLTNK7Q_dortatix))
        );
        entry = source.dje_zCDNUZZLN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zCDNUZZLN_dortatix,
                new(dje_z7W7UK37V4HDB6P3V9QGR9D9KWU2J5BCMCLJ8XWY2DY6BUFFFUUY63_dortatix)
            )
        );
        entry = source.dje_z4NK4V7CT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z4NK4V7CT_dortatix, new(dje_zWV5R7VH6EXNWXRPCRSWF9JXF8S7VA9H3MPREMWYHSKYT6EQ_dortatix))
        );
        entry = source.dje_z7JFLAL8R_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z7JFLAL8R_dortatix, new(dje_zCDHCG5YTYYRLT7WDUX2WDM8P7TAJS9XWQRNT7M2N5AKVGRN29FKZC_dortatix))
        );
        entry = source.dje_zF233XPEX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zF233XPEX_dortatix, new(dje_zDSEW99DB8SCT9T8ED92FYF8PWY65939QXZ_dortatix))
        );
        entry = source.dje_zTZDUAQY6_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zTZDUAQY6_dortatix, new(dje_zTHAGXV8HKX8XG96HFVZTE_dortatix))
        );
        entry = source.dje_z4VJLZQMK_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z4VJLZQMK_dortatix, new(dje_z44AXKVUCZSBZMP3HBZZFAX4X646Y22A79X_dortatix))
        );
        entry = source.dje_zSPWENPHK_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zSPWENPHK_dortatix,
                new(dje_zN3DQLVU8JCLVZCVDVSA92PSU3EAW9MP7NEL9V6ZG_dortatix)
            )
        );
        entry = source.dje_zNBX8E95G_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zNBX8E95G_dortatix, new(dje_z3R8PKEJSRABF3HY6YMNHYT5R2QFKTZBHSW4DB764T6ZZXMQ_dortatix))
        );
        entry = source.dje_z8PLU5TSQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z8PLU5TSQ_dortatix, new(dje_z85F8HUVRL8RKC2KEVA3H92LSQB54UWPFQS_dortatix))
        );
        entry = source.dje_zTTYKE5CW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zTTYKE5CW_dortatix,
                new(dje_zW6GLQSDL2ZLMQHFFQAXMW22XUSAVG3D8BVFD2ML9DQQRSAQ_dortatix)
            )
        );
        // The stored entry and the entry that gave the key match only because both expressions
        // name this one field. Copying a block and changing the field name in just one of the two
        // places would file a pair under another entry's key.
        entry = source.dje_zQZ6W65RD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zQZ6W65RD_dortatix, new(dje_zAREXAWCNK5QRB55Z9GV7KRN79ASQ_dortatix))
        );
        entry = source.dje_zFT5BXUKB_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zFT5BXUKB_dortatix, new(dje_zK92NTHPD7XCUHGJES45AG88MVCWQ_dortatix))
        );
        entry = source.dje_z3CF59U8U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3CF59U8U_dortatix, new(dje_zMUPC7KQYJVEDN25PHPSPS2UEUDSMJD4YZS_dortatix))
        );
        entry = source.dje_zL6ZJT9R6_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zL6ZJT9R6_dortatix, new(dje_z5WS525W2J82ATLSDQQN7VWRRF8LXCMJLKHV874TH_dortatix))
        );
        entry = source.dje_zY37S8FNB_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zY37S8FNB_dortatix, new(dje_zKEMXNENF5825VB2XC7SXPC2NPGFA_dortatix))
        );
        entry = source.dje_z4FN9HFHE_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z4FN9HFHE_dortatix, new(dje_zL6QVWFTGFHU5D55R6DBF772VYUEQ_dortatix))
        );
        entry = source.dje_zU34QVTMC_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zU34QVTMC_dortatix,
                new(dje_zYZNMCWCALBFMLAXQY96TTKKD745VJGWQYWUFAX6ZNZA8F2BSFB3Q3_dortatix)
            )
        );
        entry = source.dje_zPPVNV6HN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zPPVNV6HN_dortatix,
                new(dje_zY8SXB7TWLDPSWYM95V6UARHUWSPQ_dortatix)
            )
        );
        entry = source.dje_z7KBVZA2R_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z7KBVZA2R_dortatix,
                new(dje_zKJ34JX9T2SPCEBU9BS9XRWLKV7CLCAWADYCQ4PYJMB7QFP2_dortatix)
            )
        );
        entry = source.dje_zR8GNBQTN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zR8GNBQTN_dortatix, new(dje_zNQLU7XUD6VLNDPP92QG49CFBETJQ_dortatix))
        );
        entry = source.dje_zNXQNY2UX_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zNXQNY2UX_dortatix,
                new(dje_zR5JEGNEVPT5FCVRRMCRCJP9XA97DZAW87QBQANUS32ES99A_dortatix)
            )
        );
        entry = source.dje_zAHSTB4ZY_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAHSTB4ZY_dortatix, new(dje_zGPG6F4ZTAB2ZVT7HLTMA79H7Q3TRR3SLDTDAXT6P_dortatix))
        );
        entry = source.dje_zMK7RSX2H_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zMK7RSX2H_dortatix, new(dje_zEG9RLDAFGXLV2NFCW2S5VTZFAWRT8T72M3_dortatix))
        );
        entry = source.dje_zDG4MWTRM_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zDG4MWTRM_dortatix, new(dje_zBP5DQ2UCKT6QZNLS3BUNQ4S6DCYJT77LZW_dortatix))
        );
        entry = source.dje_z3H8ZTJ5R_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3H8ZTJ5R_dortatix, new(dje_zN9TWU9X3ZLM26EMTMQZKKY6CC4K36N55RM3Q2PSMTNWUEYW3LZUFF_dortatix))
        );
        entry = source.dje_zQDQS6WZ4_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zQDQS6WZ4_dortatix, new(dje_zWTNH2BSAGLDKHLHFHFFYYRAJ9X36BB73WX_dortatix))
        );
        entry = source.dje_z3CSKNFYY_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3CSKNFYY_dortatix, new(dje_zX6NSNMFZQZA6LDMSECFZQNCNKPN636MXYKL2ZTBJAUZDYUZ_dortatix))
        );
        entry = source.dje_z45J5WU8U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z45J5WU8U_dortatix, new(dje_zKLZEW7P4PPKXFGC8JN2HS8SV993L3NKFU3_dortatix))
        );
        entry = source.dje_zDHWUPZ8D_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zDHWUPZ8D_dortatix, new(dje_zJHRZDDPH3FXDHHLBRRTDK4ZH9YSF956QJ2_dortatix))
        );
        entry = source.dje_z4HQPWHQH_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z4HQPWHQH_dortatix,
                new(dje_zLDN3Z3Y2B59WKXV69BJRLZEHUDNLV88VSVUR2Z93R6GT4H3P6J7TV_dortatix)
            )
        );
        entry = source.dje_zRSQW3ZJM_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zRSQW3ZJM_dortatix,
                new(dje_zTNC9M99LKC48BKYDK2F28HB9XHT73GEP2BC3SD9M5V96NC2_dortatix)
            )
        );
        entry = source.dje_z64EJFTDT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z64EJFTDT_dortatix,
                new(dje_zZB5DVTZK6P54JMVP6YLQQEKR75VNZF4GSLC9ZZSHQQ7NQHZWDPY95_dortatix)
            )
        );
        entry = source.dje_z2HYWZT36_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_z2HYWZT36_dortatix,
                new(dje_zTE5W998FHDEH8GPBPRT9DQDZJY3SEVE7WJ2DP88ZE69ECB2_dortatix)
            )
        );
        entry = source.dje_zYDGAYRVW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(
                source.dje_zYDGAYRVW_dortatix,
                new(dje_z2SE3ATL39DURGV3KRARLCN4GJ2FC9VTJEGD3AJXQ8UU5GQ2_dortatix)
            )
        );
        entry = source.dje_zQNNMRTYT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zQNNMRTYT_dortatix, new(dje_zDF8362KHRZ3Y7BR2S6TDNMDMP7WQ_dortatix))
        );
        // This field shares its name with the type used for the map's values, but
        // source.dje_zC68GPVVW_dortatix is member access on source. It reads the field like any
        // other block does, and the pair is built with the same two arguments as elsewhere.
        entry = source.dje_zC68GPVVW_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zC68GPVVW_dortatix, new(dje_zV3ZJ2TE3RL8H6UFCXEDU83PB8TBH33AYS5HDTQSC4SXFEZ2_dortatix))
        );
        entry = source.dje_zBP33K4FQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zBP33K4FQ_dortatix, new(dje_z39YLG6E7RJBQZCYDWAF65PZKBPAA_dortatix))
        );
        entry = source.dje_zAP58KNRQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAP58KNRQ_dortatix, new(dje_z738ZAK5H8APSUEM6URFKMKLZJUZBYWS7QQ_dortatix))
        );
        entry = source.dje_zG7W9V7UR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zG7W9V7UR_dortatix, new(dje_zVNLTUS6GV6JN6TWZ7N2TU6995P5CWV5KJX_dortatix))
        );
        entry = source.dje_z5G25PNJR_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5G25PNJR_dortatix, new(dje_zJSY625MS458M6EE4HW3E528FCH34FDRYQ3YMNPHFP93FRM2_dortatix))
        );
        entry = source.dje_zCH9NK66K_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zCH9NK66K_dortatix, new(dje_zPUJZTXZ9BZVN2MJ8PC8LSKDJS569GL6SUB5ZTG49_dortatix))
        );
        entry = source.dje_z5LQ9UD8E_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5LQ9UD8E_dortatix, new(dje_z9V9KJ9AWPPPRKKB4CRX5WFXVL27DKYDPDK6GWEEURFM5QL2_dortatix))
        );
        entry = source.dje_zMRU4LQEE_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zMRU4LQEE_dortatix, new(dje_zS7MNEB9GMRMJLSEFBSG6F586ZSTM4UL3VX_dortatix))
        );
        // If this entry's identifier depends on state that changes during the build, for example
        // state touched by an earlier identifier call, the key stored here reflects that state at
        // this point in the sequence rather than at the start.
        entry = source.dje_zE7EHM8AL_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zE7EHM8AL_dortatix, new(dje_z3N5TG59K3GPKNJVFDZK29P6GVDG82DA5HHC2M249UBKLHGQ_dortatix))
        );
        entry = source.dje_zAVJFHW35_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zAVJFHW35_dortatix, new(dje_z4VME8RKCCUPSXD375A9VQ3CKK4QVSLLYVNDPB9388EPYPDW96PK2A_dortatix))
        );
        entry = source.dje_zW6KNDM8U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zW6KNDM8U_dortatix, new(dje_zH58PFBJ4RNUXNJKMAES68RYCFUUQ_dortatix))
        );
        entry = source.dje_z5HPNW4FD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5HPNW4FD_dortatix, new(dje_zC6EEF937JVEGGQR8PYH2V36TJBT3KKYHJ525UW6X9ZWPCNZ_dortatix))
        );
        entry = source.dje_zRBKDFJHA_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRBKDFJHA_dortatix, new(dje_z2FG4FA42LPVSX4HRT5M5ZBSRGVGQ_dortatix))
        );
        entry = source.dje_zHXANDTRD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zHXANDTRD_dortatix, new(dje_zXU742586CADSJFFKRW9MCF8E9T9WV3LSWX_dortatix))
        );
        entry = source.dje_zDUZL5AUG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zDUZL5AUG_dortatix, new(dje_zLGZNF94388ZSKRXLBHS4ZBZT7TTQ_dortatix))
        );
        entry = source.dje_z63QK5ZG8_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z63QK5ZG8_dortatix, new(dje_zEB8MB4EPFJCACFVRAQXBJVZYGH8A_dortatix))
        );
        entry = source.dje_zRRMKTTQQ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRRMKTTQQ_dortatix, new(dje_zRR9R7ADS4RKK7HNQKSQRTFU4XZHYFFH3JX_dortatix))
        );
        // A pair records only the entry and the handler, not which field of source it came from or
        // where its block sits in the list. Nothing in the finished table names the field a
        // registration came from.
        entry = source.dje_zRSJH74LF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zRSJH74LF_dortatix, new(dje_zKF6GJ4ZL2E5P3TY6Q6SRECN8DW4GXHAA243P7W4R_dortatix))
        );
        entry = source.dje_zK4JSCSDT_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zK4JSCSDT_dortatix, new(dje_z66WXZVCAYMJRY5U9WJZS73X8TKSMEXL367DUJUFK4ZRQMFZ_dortatix))
        );
        entry = source.dje_zUGPLEQVD_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zUGPLEQVD_dortatix, new(dje_z8NJGTG6DTTPYC592FHSLPHY7MP4RTBWTM6EVR4NA_dortatix))
        );
        entry = source.dje_zCC2N5P5R_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zCC2N5P5R_dortatix, new(dje_z49DSPX2LN2DNDQTBCSX5VDD389CE8R7NPT9BNFU5B8EANQCQAFPVE_dortatix))
        );
        entry = source.dje_zXHRU6CVF_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zXHRU6CVF_dortatix, new(dje_z4TV5UTSTHFSPYJCSMAJX7DSDG29A_dortatix))
        );
        entry = source.dje_zNZ79W9UU_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zNZ79W9UU_dortatix, new(dje_zVXKHFFPFYDJ5AXH6DBCLHY5MJTCZP2B2AD83E9XZ_dortatix))
        );
        entry = source.dje_z3R45GG98_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z3R45GG98_dortatix, new(dje_zRVARAPDSQU38GDY3PJKKA_dortatix))
        );
        entry = source.dje_z378QMH3U_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z378QMH3U_dortatix, new(dje_zEQP5J7DVHRSMLBKD9C53YGRRSPZA_dortatix))
        );
        // A clash this late in the list throws away the most work, since almost every other
        // registration has already been added when this Add runs.
        entry = source.dje_zPQNZWV2J_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zPQNZWV2J_dortatix, new(dje_zNUQBAS3P8WK9B7CCQ2EF7252W9CAXWTP9TDNEWE62VJ7A5A3DUFNF_dortatix))
        );
        entry = source.dje_zTPHJDWME_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zTPHJDWME_dortatix, new(dje_z3KTJBZSP8U4UCZ8PFDPZNT75MEQZDRD7BQ8JJV6XRLZDDRA_dortatix))
        );
        entry = source.dje_zWQCBACNN_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zWQCBACNN_dortatix, new(dje_zZWRDQFK4HSAMT2P4VBKTTVC5UYVBZTQPRQ4XA33Y_dortatix))
        );
        entry = source.dje_zJ8CZXS2H_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zJ8CZXS2H_dortatix, new(dje_zKS2L86FJ5HYHFM322967M4WMF325YLQ68W_dortatix))
        );
        entry = source.dje_zF5CKY5BZ_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zF5CKY5BZ_dortatix, new(dje_zF78HHYZNFP9JNJFK7UGKJS973TNUHLCMNVDSJK2R_dortatix))
        );
        entry = source.dje_zN5N8ARDC_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zN5N8ARDC_dortatix, new(dje_zPFSWDXSMUT4ZG5W2E89C7BTD2SA94FK3KH4UMN7W_dortatix))
        );
        entry = source.dje_zK9MKHRMU_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zK9MKHRMU_dortatix, new(dje_zHJJ8PKF5FRLBM55QMKT6P3DTXTXC5HCEVQ_dortatix))
        );
        entry = source.dje_zB2TYSAZG_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_zB2TYSAZG_dortatix, new(dje_zNTLPXA75PY5CKFA8PGM52BFZ4396KSDS6R72V5G79SAYNFZ_dortatix))
        );
        // This is the last registration. Once this Add succeeds the build can no longer fail, and
        // the map is handed back exactly as filled.
        entry = source.dje_z5HGVZZFM_dortatix;
        map.Add(
            entry.dje_z8U6H2YF8H7SLR2XMN64AE2LSUZA2K25P3XS8W83Z6SJKFK8RSXW2A_dortatix(),
            new(source.dje_z5HGVZZFM_dortatix, new(dje_zDALVCRLHRNZS76DGTWZTTYXM8R56XF8P657L8HWQR449GZLBFA8BV_dortatix))
        );
        // The caller receives the only reference to this dictionary, because the method keeps
        // none. Whatever the caller adds, removes or replaces affects that table alone and has no
        // effect on later builds.
        return map;
    }
}
