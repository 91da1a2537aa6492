/*
 * Four unrelated helpers live here: a rule matching only leaf parse nodes, an ASN.1 structure of
 * up to five optional context-tagged fields followed by one required content element, a comparer
 * that orders items by a long timestamp with the largest first, and a filter that tests a rendered
 * segment's two endpoints against a rectangle. They share no state and each can be used alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.Helpers;

internal sealed class InstanceMatchRule : NodeVisitorBase
{
    public override bool MatchesNode(ParseNode node)
    {
        // Only nodes whose runtime type is LeafNode or derives from it match; a null node fails
        // the type test and yields false.
        return node is LeafNode;
    }
    protected override Visitor CreateDefaultVisitor()
    {
        return new DefaultVisitor();
    }
}
public sealed class TaggedFieldSequence : Org.BouncyCastle.Asn1.Asn1Encodable
{
    private readonly Asn1Primitive tagged0;
    private readonly Asn1Primitive tagged1;
    private readonly Asn1Container tagged2;
    private readonly Asn1Primitive tagged3;
    private readonly Asn1Marker tagged4;
    private readonly Asn1Container content;

    private TaggedFieldSequence(Asn1Sequence seq)
    {
        int num = 0;
        // Leading elements are consumed for as long as they are tagged objects, and the first
        // untagged element is taken as the content.
        for (; seq[num] is TaggedObject; num++)
        {
            TaggedObject obj = (TaggedObject)seq[num];
            // Tags 0 through 4 fill the matching field and any other tag number falls through with
            // no effect; a repeated tag overwrites the earlier value, and tags may arrive in any
            // order.
            switch (obj.nhq())
            {
                case 0:
                    this.tagged0 = Asn1Primitive.iyl(obj, false);
                    break;
                case 1:
                    this.tagged1 = Asn1Primitive.iyl(obj, false);
                    break;
                case 2:
                    this.tagged2 = Asn1Container.zmz(obj, false);
                    break;
                case 3:
                    this.tagged3 = Asn1Primitive.iyl(obj, false);
                    break;
                case 4:
                    this.tagged4 = Asn1Marker.sav(obj, false);
                    break;
            }
        }
        this.content = Asn1Container.zmz(seq[num]);
    }
    public TaggedFieldSequence(Asn1Primitive tagged0, Asn1Primitive tagged1, Asn1Container tagged2, Asn1Primitive tagged3, Asn1Marker tagged4, Asn1Container content)
    {
        // Only the content is mandatory; each tagged field may be null and is then left out when
        // encoding.
        if (content == null)
        {
            throw new ArgumentNullException(ResourceStrings.hjs(-994980252));
        }
        this.tagged0 = tagged0;
        this.tagged1 = tagged1;
        this.tagged2 = tagged2;
        this.tagged3 = tagged3;
        this.tagged4 = tagged4;
        this.content = content;
    }
    /// <summary>
    /// An existing instance is returned as is, null gives null, and anything else is converted to a
    /// sequence and parsed by the private constructor.
    /// </summary>
    public static TaggedFieldSequence FromObject(object obj)
    {
        if (obj is TaggedFieldSequence)
        {
            return (TaggedFieldSequence)obj;
        }
        if (obj != null)
        {
            return new TaggedFieldSequence(Asn1Sequence.jvj(obj));
        }
        return null;
    }
    public Asn1Primitive GetTagged0()
    {
        return this.tagged0;
    }
    public Asn1Primitive GetTagged1()
    {
        return this.tagged1;
    }
    public Asn1Container GetTagged2()
    {
        return this.tagged2;
    }
    public Asn1Primitive GetTagged3()
    {
        return this.tagged3;
    }
    public Asn1Marker GetTagged4()
    {
        return this.tagged4;
    }
    public Asn1Container GetTagged5()
    {
        return this.content;
    }
    public override Org.BouncyCastle.Asn1.Asn1Object ToAsn1Object()
    {
        // Fields are written in tag order 0 to 4 and then the content, so a parsed sequence
        // re-encodes with its tagged fields sorted by tag.
        Org.BouncyCastle.Asn1.Asn1EncodableVector asn1EncodableVector = new Org.BouncyCastle.Asn1.Asn1EncodableVector(new Org.BouncyCastle.Asn1.Asn1Encodable[0]);
        this.AddOptional(asn1EncodableVector, 0, this.tagged0);
        this.AddOptional(asn1EncodableVector, 1, this.tagged1);
        this.AddOptional(asn1EncodableVector, 2, this.tagged2);
        this.AddOptional(asn1EncodableVector, 3, this.tagged3);
        this.AddOptional(asn1EncodableVector, 4, this.tagged4);
        asn1EncodableVector.yad(new Org.BouncyCastle.Asn1.Asn1Encodable[]
        {
            this.content
        });
        return new Org.BouncyCastle.Asn1.DerSequence(asn1EncodableVector);
    }
    private void AddOptional(Org.BouncyCastle.Asn1.Asn1EncodableVector v, int tagNo, Org.BouncyCastle.Asn1.Asn1Encodable obj)
    {
        if (obj != null)
        {
            // The false flag is the same one passed when the fields are read back, which keeps
            // encoding and parsing in step.
            v.yad(new Org.BouncyCastle.Asn1.Asn1Encodable[]
            {
                new ContextTaggedObject(false, tagNo, obj)
            });
        }
    }
}
public sealed class DescendingTimestampComparer : IComparer<TimestampedItem>
{
    public int Compare(TimestampedItem x, TimestampedItem y)
    {
        // Subtracting x from y puts larger values first: with x at 5 and y at 9 the difference is
        // 4, so 1 is returned and x sorts after y.
        long num = y.aczv.ziv - x.aczv.ziv;
        if (num > 0L)
        {
            return 1;
        }
        if (num < 0L)
        {
            return -1;
        }
        return 0;
    }
}
public sealed class RectangleContainmentFilter : FilterBase
{
    private BoundingRectangle bounds;

    public RectangleContainmentFilter(BoundingRectangle bounds)
    {
        this.bounds = bounds;
    }

    public RectangleContainmentFilter(iTextSharp.text.Rectangle rectangle)
    {
        this.bounds = new BoundingRectangle(rectangle);
    }

    public override bool Matches(RenderContext context)
    {
        // The start and end points are both read from the analyzer, and index 0 of each is used as
        // x and index 1 as y.
        ContentAnalyzer analyzer = context.arqd();
        PointCoordinates start = analyzer.qrw();
        PointCoordinates end = analyzer.ahyb();
        float x1 = start[0];
        float y1 = start[1];
        float x2 = end[0];
        float y2 = end[1];
        return this.bounds.ajzq(x1, y1, x2, y2);
    }
}
