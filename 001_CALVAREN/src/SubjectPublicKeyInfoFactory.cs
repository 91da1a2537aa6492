/*
 * Turns a public key object into an X.509 SubjectPublicKeyInfo by testing its runtime type in a
 * fixed order and, in the first branch that matches, pairing an algorithm identifier with the
 * encoded public part. ElGamal, DSA and DH keys encode their value Y as an integer, RSA encodes
 * modulus and exponent, elliptic-curve keys encode the point, and both GOST forms write
 * little-endian octet strings. Private keys and types matching no branch are rejected with
 * ArgumentException.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;

public sealed class SubjectPublicKeyInfoFactory
{
    /// <summary>
    /// The private constructor leaves the static method as the only entry point.
    /// </summary>
    private SubjectPublicKeyInfoFactory()
    {
    }

    public static SubjectPublicKeyInfo CreateSubjectPublicKeyInfo(ParseNode publicKey)
    {
        if (publicKey == null)
            throw new ArgumentNullException("publicKey");
        if (publicKey.IsPrivate())
            throw new ArgumentException("Private key passed - public key expected.", "publicKey");

        if (publicKey is ElGamalPublicKey)
        {
            ElGamalPublicKey key = (ElGamalPublicKey)publicKey;
            ElGamalDomain kp = key.GetParameters();
            return new SubjectPublicKeyInfo(
                new Asn1Primitive(OiwIdentifiers.ElGamalAlgorithm, new ElGamalParameterStructure(kp.GetP(), kp.GetG()).ToAsn1Object()),
                new CountValue(key.GetY()));
        }

        if (publicKey is DsaPublicKey)
        {
            DsaPublicKey key = (DsaPublicKey)publicKey;
            DsaDomain dsaP = key.GetParameters();
            // DSA domain parameters are optional; without them the algorithm identifier carries
            // null parameters.
            Asn1Encodable ae = dsaP == null
                ? null
                : new DsaParameterStructure(dsaP.GetP(), dsaP.GetQ(), dsaP.GetG()).ToAsn1Object();
            return new SubjectPublicKeyInfo(
                new Asn1Primitive(X9Identifiers.IdDsa, ae), new CountValue(key.GetY()));
        }

        if (publicKey is DHPublicKey)
        {
            DHPublicKey key = (DHPublicKey)publicKey;
            DHDomain kp = key.GetParameters();
            return new SubjectPublicKeyInfo(
                new Asn1Primitive(key.GetAlgorithmOid(), new DHParameterStructure(kp.GetP(), kp.GetG(), kp.GetL()).ToAsn1Object()),
                new CountValue(key.GetY()));
        }

        if (publicKey is RsaPublicKey)
        {
            RsaPublicKey key = (RsaPublicKey)publicKey;
            return new SubjectPublicKeyInfo(
                new Asn1Primitive(PkcsIdentifiers.RsaEncryption, DerNullValue.Instance),
                new RsaKeyStructure(key.GetModulus(), key.GetExponent()).ToAsn1Object());
        }

        if (publicKey is LeafNode)
        {
            LeafNode key = (LeafNode)publicKey;

            // A LeafNode whose algorithm name equals this string takes the GOST R 34.10-2001
            // encoding; any other LeafNode falls through to the X9.62 encoding below.
            if (key.GetAlgorithmName() == "GOST_ALGORITHM_NAME")
            {
                if (key.GetPublicKeyParamSet() == null)
                    throw SecureRandomSource.CreateNotImplementedException("Unsupported public key parameter set.");

                ECPointValue point = key.GetQ();
                BigInteger bX = point.GetAffineXCoord().ToBigInteger();
                BigInteger bY = point.GetAffineYCoord().ToBigInteger();

                // The 64-byte key holds X in bytes 0 to 31 and Y in bytes 32 to 63, each
                // little-endian.
                byte[] keyEncoding = new byte[64];
                PutFixed(keyEncoding, 0, bX);
                PutFixed(keyEncoding, 32, bY);

                GostKeyAlgParameters gostParams = new GostKeyAlgParameters(key.GetPublicKeyParamSet(), CryptoProIdentifiers.GostR3411ParamSet);
                Asn1Primitive gostAlgId = new Asn1Primitive(CryptoProIdentifiers.GostR3410x2001, gostParams.ToAsn1Object());
                return new SubjectPublicKeyInfo(gostAlgId, new DerOctetStringValue(keyEncoding));
            }

            X962ParametersValue x962;
            // Without a named parameter set, the curve, generator, order, cofactor and seed are
            // written out in full; otherwise only the named set is referenced.
            if (key.GetPublicKeyParamSet() == null)
            {
                KeyPairParams kp = key.GetParameters();
                X9CurveParameters ecP = new X9CurveParameters(kp.GetCurve(), kp.GetG(), kp.GetN(), kp.GetH(), kp.GetSeed());
                x962 = new X962ParametersValue(ecP);
            }
            else
            {
                x962 = new X962ParametersValue(key.GetPublicKeyParamSet());
            }

            Asn1Marker encodedPoint = (Asn1Marker)new X9PointValue(key.GetQ()).ToAsn1Object();
            Asn1Primitive ecAlgId = new Asn1Primitive(X9Identifiers.IdECPublicKey, x962.ToAsn1Object());
            return new SubjectPublicKeyInfo(ecAlgId, encodedPoint.GetOctets());
        }

        if (publicKey is GostPublicKey)
        {
            GostPublicKey key = (GostPublicKey)publicKey;

            if (key.GetPublicKeyParamSet() == null)
                throw SecureRandomSource.CreateNotImplementedException("Unsupported public key parameter set.");

            // The unsigned big-endian bytes of Y are reversed into little-endian order, so 01 02
            // 03 becomes 03 02 01.
            byte[] fullY = key.GetY().ToByteArrayUnsigned();
            byte[] reversed = new byte[fullY.Length];
            for (int i = 0; i != reversed.Length; i++)
            {
                reversed[i] = fullY[fullY.Length - 1 - i];
            }

            GostKeyAlgParameters gostSpec = new GostKeyAlgParameters(key.GetPublicKeyParamSet(), CryptoProIdentifiers.GostR3411ParamSet);
            Asn1Primitive algID = new Asn1Primitive(CryptoProIdentifiers.GostR3410x94, gostSpec.ToAsn1Object());
            return new SubjectPublicKeyInfo(algID, new DerOctetStringValue(reversed));
        }

        throw new ArgumentException("Class provided no convertible: " + publicKey.GetType().FullName);
    }

    private static void PutFixed(byte[] data, int offset, BigInteger biginteger)
    {
        // ToByteArray is big-endian and may start with a zero sign byte, which
        // wantedBigIntegerLength leaves out. Bytes are copied from the end, putting the least
        // significant at offset: 0x0180 gives 01 80, length 2, and data gets 80 01. A shorter
        // value leaves the rest of its 32-byte slot zero.
        byte[] BigIntegerData = biginteger.ToByteArray();
        int wantedBigIntegerLength = (biginteger.BitLength + 7) / 8;
        for (int i = 0; i != wantedBigIntegerLength; i++)
        {
            data[offset + i] = BigIntegerData[BigIntegerData.Length - 1 - i];
        }
    }
}
