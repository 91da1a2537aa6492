/*
 * Builds a signed request by encrypting content with a key derived from an engine's encoded data,
 * then wraps the signer identifier, the signed attributes and any unsigned attributes into a
 * ContentInfo. An internal class loads a peer certificate's public key. For RSA and EC keys it
 * checks the key against a matching rule; for DH and ECDH it writes an ephemeral public key and
 * turns the key agreement into the returned bytes. A Windows Forms dialog lists the ".asm" files
 * in the log directory, newest creation time first, split into name, time and date columns, and
 * opens the chosen file on double-click.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public sealed class SignedRequestBuilder : RequestBuilderBase
{
	public SignedRequestBuilder()
	{
	}

	public SignedRequestBuilder(SecureRandom a) : base(a)
	{
	}

	/// <summary>
	/// The try block must run first because the derived key is needed later to build every signed
	/// attribute. Content a is streamed through the cipher into memory, and those bytes become the
	/// payload of the RequestInfo.
	/// </summary>
	private SignedRequest BuildRequest(CmsProcessable a, string b, SignatureEngine c)
	{
		Asn1Primitive issuerAndSerialNumber = null;
		KeyParameter key;
		Asn1Marker result;
		try
		{
			byte[] t = c.GetEncodedData();
			key = KeyFactory.CreateKey(b, t);
			Asn1Encodable encObj = GetAlgorithmParameters(b, t);
			ICipherParameters recParams;
			// Besides the identifier, this also returns recParams through the out parameter, and
			// those are the parameters the cipher is initialised with on the next lines.
			issuerAndSerialNumber = CreateSignerIdentifier(b, key, encObj, out recParams);
			CipherEngine instance = SigningFactory.GetCipher(b);
			instance.Init(true, new SignerOptions(recParams, RandomSource));
			MemoryStream memoryStream = new MemoryStream();
			CipherStream output = new CipherStream(memoryStream, null, instance);
			a.WriteTo(output);
			// The stream is closed before memoryStream.ToArray() is read, so the bytes are only
			// taken after writing has finished.
			output.Close();
			result = new BinaryValue(memoryStream.ToArray());
		}
		#region Exception handling
		catch (SignatureException ex)
		{
			throw new WrappedException("Could not parse EnvelopedData", ex);
		}
		catch (CertificateException ex)
		{
			throw new WrappedException("Could not get cipher", ex);
		}
		catch (IOException ex)
		{
			throw new WrappedException("Error getting cipher data", ex);
		}
		#endregion
		// If SignedAttributes is empty, the request still carries an empty DER sequence here.
		Asn1EncodableVector attributes = new Asn1EncodableVector(new Asn1Encodable[0]);
		foreach (AttributeItem attributeItem in SignedAttributes)
		{
			try
			{
				attributes.Add(new Asn1Encodable[] { attributeItem.GetAttribute(key, RandomSource) });
			}
			catch (CertificateException ex)
			{
				throw new WrappedException("Could not get sig attributes", ex);
			}
			catch (EncodingException ex)
			{
				throw new WrappedException("Error generating sid attributes", ex);
			}
		}
		RequestInfo requestInfo = new RequestInfo(Oids.Data, issuerAndSerialNumber, result);
		DerObject unsignedAttrs = null;
		// Unsigned attributes are optional: without a provider, unsignedAttrs stays null. The
		// provider draws from a freshly created source, not from RandomSource.
		if (UnsignedAttributeProvider != null)
		{
			ProviderResult providerResult = UnsignedAttributeProvider.GetResult(SecureRandomSource.Create());
			unsignedAttrs = new OctetStringValue(providerResult.GetOctets());
		}
		ContentInfo contentInfo = new ContentInfo(Oids.SignedData, new CertificateRequest((VersionInfo)null, new DerSequence(attributes), requestInfo, unsignedAttrs));
		return new SignedRequest(contentInfo);
	}

	/// <summary>
	/// Initialises the engine with its own default seed; CreateRequestWithSeed differs only in
	/// taking the seed from the caller.
	/// </summary>
	public SignedRequest CreateRequest(CmsProcessable a, string b)
	{
		try
		{
			SignatureEngine c = SignerFactory.GetEngine(b);
			c.Init(new SignerParameters(RandomSource, c.GetDefaultSeed()));
			return BuildRequest(a, b, c);
		}
		catch (SignatureException e)
		{
			throw new WrappedException("Could not parse contents of EnvelopedData", e);
		}
	}

	public SignedRequest CreateRequestWithSeed(CmsProcessable a, string b, int c)
	{
		try
		{
			SignatureEngine d = SignerFactory.GetEngine(b);
			d.Init(new SignerParameters(RandomSource, c));
			return BuildRequest(a, b, d);
		}
		catch (SignatureException f)
		{
			throw new WrappedException("Could not parse contents of EnvelopedData", f);
		}
	}
}

internal class PublicKeySigner : KeyHandlerBase
{
	protected CryptoContext Context;
	protected KeyKind Kind;
	protected KeyVerifier Verifier;
	protected ParseNode PublicKey;
	protected LeafNode PublicKeyParameter;
	protected SignatureOutput Signer;
	protected Nonce CurrentNonce;
	/// <summary>
	/// The key kind selects the verifier. DH and ECDH get no verifier, which sends LoadCertificate
	/// down the key-agreement path. Any other kind is rejected.
	/// </summary>
	internal PublicKeySigner(CryptoContext a, KeyKind b)
	{
		switch (b)
		{
		case KeyKind.Rsa:
			Verifier = new RsaVerifier();
			break;
		case KeyKind.Ec:
			Verifier = new InstanceMatchRule();
			break;
		case KeyKind.Dh:
		case KeyKind.Ecdh:
			Verifier = null;
			break;
		default:
			throw new ArgumentException("not support this algorithm", "algorithm");
		}
		Context = a;
		Kind = b;
	}

	public virtual void SetParameters()
	{
		throw new ProtocolException(ErrorCode2.NotSupported);
	}

	/// <summary>
	/// Only the first certificate of the chain is read. A parse failure of any kind becomes
	/// InvalidPublicKey.
	/// </summary>
	public virtual void LoadCertificate(CertificateChain a)
	{
		X509CertificateStructure o = a.Certificates[0];
		SubjectPublicKeyInfo subjectPublicKeyInfo = o.SubjectPublicKeyInfo;
		try
		{
			PublicKey = PublicKeyFactory.CreateKey(subjectPublicKeyInfo);
		}
		catch (Exception)
		{
			throw new ProtocolException(ErrorCode2.InvalidPublicKey);
		}
		// Key-agreement path: the key must be a LeafNode, otherwise the cast fails and is reported
		// as KeyMismatch. This path then requires a different key-usage value from the verifier
		// path.
		if (Verifier == null)
		{
			try
			{
				PublicKeyParameter = ProcessKey((LeafNode)PublicKey);
			}
			catch (InvalidCastException)
			{
				throw new ProtocolException(ErrorCode2.KeyMismatch);
			}
			StreamHelper.RequireKeyUsage(o, 8);
			return;
		}
		if (!Verifier.MatchesNode(PublicKey))
		{
			throw new ProtocolException(ErrorCode2.KeyMismatch);
		}
		StreamHelper.RequireKeyUsage(o, 128);
	}

	public virtual void Reset()
	{
	}

	public virtual void SetStream(Stream a)
	{
		throw new ProtocolException(ErrorCode2.NotSupported);
	}

	/// <summary>
	/// Accepts only the five listed flags; any other flag throws on the first mismatch. An empty
	/// set passes.
	/// </summary>
	public virtual void CheckKeyUsage(KeyUsageSet a)
	{
		KeyUsageFlag[] flags = a.GetFlags();
		foreach (KeyUsageFlag flag in flags)
		{
			switch (flag)
			{
			case KeyUsageFlag.DigitalSignature:
				continue;
			case KeyUsageFlag.NonRepudiation:
				continue;
			case KeyUsageFlag.KeyAgreement:
				continue;
			case KeyUsageFlag.KeyAgreementEncipherOnly:
				continue;
			case KeyUsageFlag.KeyAgreementDecipherOnly:
				continue;
			}
			throw new ProtocolException(ErrorCode2.InvalidKeyUsage);
		}
	}

	public virtual void ClearSigner()
	{
		Signer = null;
	}

	/// <summary>
	/// A NullSigner is accepted but leaves any previously stored Signer in place. Any other handle
	/// type throws.
	/// </summary>
	public virtual void SetSigner(SignerHandle a)
	{
		if (a is SignatureOutput)
		{
			Signer = (SignatureOutput)a;
			return;
		}
		if (a is NullSigner)
		{
			return;
		}
		throw new ProtocolException(ErrorCode2.InvalidSigner);
	}

	/// <summary>
	/// When no signer is set, this generates a key pair from the peer's parameters and writes its
	/// public encoding to a. It must run before GetSignature, because it sets CurrentNonce.
	/// </summary>
	public virtual void Update(Stream a)
	{
		if (Signer == null)
		{
			WriteEncodedPublicKey(PublicKeyParameter.GetParameters(), a);
		}
	}

	/// <summary>
	/// With a signer, signing is delegated to it. Without one, the result is the key agreement
	/// between CurrentNonce and the peer key.
	/// </summary>
	public virtual byte[] GetSignature()
	{
		if (Signer != null)
		{
			return Signer.Sign(PublicKeyParameter);
		}
		return ComputeSignature(PublicKeyParameter, CurrentNonce);
	}

	protected virtual bool ParametersEqual(KeyPairParams a, KeyPairParams b)
	{
		// Two parameter sets count as equal only if P, Q, G and Y all match.
		return a.GetP().Equals(b.GetP()) && a.GetQ().Equals(b.GetQ()) && a.GetG().Equals(b.GetG()) && a.GetY().Equals(b.GetY());
	}

	protected virtual byte[] GetEncodedKey(LeafNode a)
	{
		return a.GetPoint().GetEncoded();
	}

	protected virtual KeyAgreementResult ComputeResult(KeyPairParams a)
	{
		KeyAgreementBuilder builder = new KeyAgreementBuilder();
		PublicKeyWrapper wrapper = new PublicKeyWrapper(a, Context.GetRandom());
		builder.Init(wrapper);
		return builder.Generate();
	}

	protected virtual void WriteEncodedPublicKey(KeyPairParams a, Stream b)
	{
		KeyAgreementResult result = ComputeResult(a);
		// The private half is kept for ComputeSignature; only the public half leaves through the
		// stream.
		CurrentNonce = (Nonce)result.GetPrivate();
		byte[] encoded = GetEncodedKey((LeafNode)result.GetPublic());
		StreamHelper.WriteBytes(encoded, b);
	}

	protected virtual byte[] ComputeSignature(LeafNode a, Nonce b)
	{
		KeyAgreementCalculator calculator = new KeyAgreementCalculator();
		calculator.Init(b);
		BigInteger bigInteger = calculator.CalculateAgreement(a);
		// The agreement value is encoded against the calculator's field size.
		return SignatureEncoderUtil.Encode(calculator.GetFieldSize(), bigInteger);
	}

	protected virtual LeafNode ProcessKey(LeafNode a)
	{
		return a;
	}
}

public sealed class FileListForm : Form
{
	private IContainer components;

	private Label lbTitle;

	private Label lbFoot;

	private Label lbRight;

	private Label lbLeft;

	private PictureBox pbTitleImage;

	private Label lbDescription;

	private ListView lvLogList;

	private ColumnHeader colFileName;

	private ColumnHeader colTime;

	private ColumnHeader colDate;

	public FileListForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// With no matching files the form closes and a message is shown instead of an empty list.
	/// </summary>
	private void OnFormLoad(object a, EventArgs b)
	{
		FileInfo[] files = new DirectoryInfo(ApplicationState.GetInstance().GetLogDirectory()).GetFiles("*.asm");
		if (files.Length == 0)
		{
			Close();
			DialogService.GetInstance().ShowMessage("There are no log files.", null);
			return;
		}
		foreach (FileInfo file in files.OrderByDescending(info => info.CreationTime))
		{
			lvLogList.Items.Add(new ListViewItem(ParseFileName(file.FullName)));
		}
	}

	/// <summary>
	/// Fixed offsets follow the marker. For example, ".../GPKI_ASM_C_Log_YYYYMMDDhhmmss_name.asm"
	/// gives date "YYYYMMDD" from index 15, time "hh : mm : ss" from indexes 23 to 28, and name
	/// "name" from index 30 onward, with the extension removed. A path without the marker makes
	/// IndexOf return -1, and Substring then throws.
	/// </summary>
	private static string[] ParseFileName(string a)
	{
		string text = a.Substring(a.IndexOf("GPKI_ASM_C_Log", StringComparison.Ordinal));
		string text2 = text.Substring(15, 8);
		string text3 = text.Substring(23, 2) + " : " + text.Substring(25, 2) + " : " + text.Substring(27, 2);
		string text4 = Path.GetFileNameWithoutExtension(text.Substring(30));

		return new string[]
		{
			text4,
			text3,
			FormatDate(text2)
		};
	}

	/// <summary>
	/// Rebuilds the file path from the three columns by undoing ParseFileName: the " : " separators
	/// and the dashes are removed, and the date is put back into year-month-day order.
	/// </summary>
	private void OnLogDoubleClick(object a, EventArgs b)
	{
		string text = lvLogList.SelectedItems[0].SubItems[0].Text;
		string text2 = lvLogList.SelectedItems[0].SubItems[1].Text.Replace(" : ", string.Empty);
		string text3 = ParseDate(lvLogList.SelectedItems[0].SubItems[2].Text.Replace("-", string.Empty));
		System.Diagnostics.Process.Start(ApplicationState.GetInstance().GetLogDirectory() + "/GPKI_ASM_C_Log_" + text3 + text2 + "_" + text + ".asm");
	}

	/// <summary>
	/// A non-zero setting gives MM-DD-YYYY, zero gives DD-MM-YYYY; for example "YYYYMMDD" with zero
	/// becomes "DD-MM-YYYY".
	/// </summary>
	private static string FormatDate(string a)
	{
		if (AppSettings.GetInstance().GetDateFormat() != 0)
		{
			return a.Substring(4, 2) + "-" + a.Substring(6, 2) + "-" + a.Substring(0, 4);
		}
		return a.Substring(6, 2) + "-" + a.Substring(4, 2) + "-" + a.Substring(0, 4);
	}

	/// <summary>
	/// This is the inverse of FormatDate on the dash-free text. For example, with a non-zero
	/// setting "MMDDYYYY" becomes "YYYYMMDD".
	/// </summary>
	private static string ParseDate(string a)
	{
		if (AppSettings.GetInstance().GetDateFormat() != 0)
		{
			return a.Substring(4, 4) + a.Substring(0, 2) + a.Substring(2, 2);
		}
		return a.Substring(4, 4) + a.Substring(2, 2) + a.Substring(0, 2);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The four labels with the same red colour form a frame around the picture, the caption and
	/// the list.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager a = new ComponentResourceManager(typeof(FileListForm));
		lbTitle = new Label();
		lbFoot = new Label();
		lbRight = new Label();
		lbLeft = new Label();
		pbTitleImage = new PictureBox();
		lbDescription = new Label();
		lvLogList = new ListView();
		colFileName = new ColumnHeader();
		colTime = new ColumnHeader();
		colDate = new ColumnHeader();
		((ISupportInitialize)pbTitleImage).BeginInit();
		SuspendLayout();
		lbTitle.BackColor = Color.FromArgb(237, 27, 51);
		lbTitle.Location = new Point(10, 7);
		lbTitle.Name = "lbTitle";
		lbTitle.Size = new Size(448, 6);
		lbTitle.TabIndex = 96;
		lbFoot.BackColor = Color.FromArgb(237, 27, 51);
		lbFoot.Location = new Point(10, 338);
		lbFoot.Name = "lbFoot";
		lbFoot.Size = new Size(448, 6);
		lbFoot.TabIndex = 97;
		lbRight.BackColor = Color.FromArgb(237, 27, 51);
		lbRight.Location = new Point(450, 7);
		lbRight.Name = "lbRight";
		lbRight.Size = new Size(8, 336);
		lbRight.TabIndex = 98;
		lbLeft.BackColor = Color.FromArgb(237, 27, 51);
		lbLeft.Location = new Point(10, 13);
		lbLeft.Name = "lbLeft";
		lbLeft.Size = new Size(5, 325);
		lbLeft.TabIndex = 99;
		pbTitleImage.Image = (Image)a.GetObject("pbTitleImage.Image");
		pbTitleImage.Location = new Point(30, 23);
		pbTitleImage.Margin = new Padding(2);
		pbTitleImage.Name = "pbTitleImage";
		pbTitleImage.Size = new Size(143, 29);
		pbTitleImage.SizeMode = PictureBoxSizeMode.StretchImage;
		pbTitleImage.TabIndex = 100;
		pbTitleImage.TabStop = false;
		lbDescription.AutoSize = true;
		lbDescription.Location = new Point(28, 64);
		lbDescription.Margin = new Padding(2, 0, 2, 0);
		lbDescription.Name = "lbDescription";
		lbDescription.Size = new Size(64, 13);
		lbDescription.TabIndex = 115;
		lbDescription.Text = "List of logs";
		lvLogList.Alignment = ListViewAlignment.Left;
		lvLogList.AllowColumnReorder = true;
		lvLogList.BackColor = SystemColors.HighlightText;
		lvLogList.Columns.AddRange(new ColumnHeader[]
		{
			colFileName,
			colTime,
			colDate
		});
		lvLogList.Location = new Point(30, 90);
		lvLogList.Margin = new Padding(2);
		lvLogList.Name = "lvLogList";
		lvLogList.Size = new Size(405, 232);
		lvLogList.TabIndex = 116;
		lvLogList.UseCompatibleStateImageBehavior = false;
		lvLogList.View = View.Details;
		lvLogList.DoubleClick += OnLogDoubleClick;
		colFileName.Text = "File Name";
		colFileName.Width = 200;
		colTime.Text = "Time";
		colTime.Width = 75;
		colDate.Text = "Date";
		colDate.Width = 90;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = SystemColors.ButtonHighlight;
		ClientSize = new Size(469, 361);
		Controls.Add(lvLogList);
		Controls.Add(lbDescription);
		Controls.Add(pbTitleImage);
		Controls.Add(lbLeft);
		Controls.Add(lbRight);
		Controls.Add(lbFoot);
		Controls.Add(lbTitle);
		FormBorderStyle = FormBorderStyle.FixedSingle;
		Icon = (Icon)a.GetObject("$this.Icon");
		Margin = new Padding(2);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "BcKisaASMLogViewer";
		Text = "ASM Log Viewer";
		Load += OnFormLoad;
		((ISupportInitialize)pbTitleImage).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
