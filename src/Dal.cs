/*
 * Data access layer for a loyalty-card app: small data classes, plus a Dal class whose methods
 * each run one SQL batch, one stored procedure or one SMS web-service call. Every Dal method
 * returns a cs_MetodDonen. On success it sets Durum to true and puts any payload in Deger. On
 * failure it sets Durum to false and puts the exception message in Deger. All database methods
 * share one static connection, opening it just before the command and closing it afterwards and in
 * the catch block. For that reason calls have to run one at a time. SmsOnayiKaydetGuncelle reads
 * the static csKasiyer, so a cashier must be stored there before it is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PerakendeSadakatKartiUygulamasi.Service_NetGsm;
using PerakendeSadakatKartiUygulamasi.Properties;

namespace PerakendeSadakatKartiUygulamasi
{
    /// <summary>
    /// One card row from tbkct_SadakatKarti_Kartlar, with the hanutcu description joined in by
    /// KartGetir; every column arrives as text through ToString.
    /// </summary>
    class cs_Kart
    {
        public string ID { get; set; } 
        public string HanutcuKodu { get; set; } 
        public string HanutcuAciklama { get; set; } 
        public string KartNo { get; set; } 
        public string KayitTarihi { get; set; }
    }

    /// <summary>
    /// The cashier found by KasiyerKontrol; Dal.csKasiyer holds one of these for the active
    /// session.
    /// </summary>
    class cs_Kasiyer
    {
        public string KasiyerRumuzu { get; set; }
        public string KasiyerAdSoyad { get; set; }
        public string DepoKodu { get; set; }
        public string DepoAciklama { get; set; } 
    }
    /// <summary>
    /// Result envelope for every Dal method. Deger is untyped: on success it holds whatever the
    /// method returns, or stays null, and on failure it always holds the exception message string,
    /// so check Durum before casting.
    /// </summary>
    class cs_MetodDonen
    {
        public object Deger { get; set; }
        public bool Durum { get; set; }
    }
    /// <summary>
    /// Used both for reading (MusteriGetirKartNodan) and for saving (MusteriKaydetGuncelle);
    /// KullaniciAdi is only sent on save and is never filled by the read.
    /// </summary>
    class cs_Musteri
    {
        public string MusteriKodu { get; set; }
        public string MagazaKodu { get; set; }
        public string MusteriAd { get; set; }
        public string MusteriSoyad { get; set; }
        public string KartNo { get; set; }
        public string Gsm { get; set; }
        public string Email { get; set; }
        public bool IsEmailGonderilebilir { get; set; }
        public bool IsSmsGonderilebilir { get; set; }
        public string Adres1 { get; set; }
        public string Adres2 { get; set; }
        public string Semt { get; set; }
        public string HanutcuKodu { get; set; }
        public string UlkeKodu { get; set; }
        public string KullaniciAdi { get; set; }

    }
    class cs_SmsFormat
    {
        public string ID { get; set; } 
        public string MesajTipi { get; set; }
        public string MesajFormat { get; set; }
        public string FieldSorgu { get; set; }
        public string KayitEdenKullanici { get; set; }
        public string KayitTarihi { get; set; }
        public string GuncelleyenKullanici { get; set; }
        public string GuncellemeTarihi { get; set; }
    }

    /// <summary>
    /// Mirrors the tbkct_SadakatKarti_SmsLog columns; SmsLogKaydet sends every field except ID,
    /// KayitTarihi and GuncellemeTarihi, which the insert fills itself.
    /// </summary>
    class cs_SmsLog
    {
        public string ID { get; set; }
        public string MusteriKodu { get; set; }
        public string MesajBasligi { get; set; }
        public string Mesaj { get; set; }
        public string GsmNo { get; set; }
        public string OnayKodu { get; set; }
        public string IsSmsOnayi { get; set; }
        public string OperatorCevap { get; set; }
        public string KayitEdenKullanici { get; set; }
        public string KayitTarihi { get; set; }
        public string GuncelleyenKullanici { get; set; }
        public string GuncellemeTarihi { get; set; }

    }

    /// <summary>
    /// Message for SmsGonder; the caller only has to set TelefonNo and Mesaj.
    /// </summary>
    class cs_SmsMesaj
    {
        /// <summary>
        /// These defaults are read from Settings each time an instance is created, so a settings
        /// change takes effect for new messages only.
        /// </summary>
        public string ApiUserName { get; set; } = Settings.Default.ApiUserName;
        public string ApiPassword { get; set; } = Settings.Default.ApiPassword;
        public string MesajBaslik { get; set; } = Settings.Default.MesajBaslik;
        public string TelefonNo { get; set; }
        public string Mesaj { get; set; } 



    }
    /// <summary>
    /// The methods are instance methods, but all of them work on the static Baglanti and csKasiyer,
    /// so every Dal instance shares the same connection and cashier.
    /// </summary>
    class Dal
    {


        /// <summary>
        /// Built once, when the type is first used, from the connection string setting. Because
        /// each method calls Open on this single object, a second call made while one is still
        /// running would hit an already open connection, and SqlConnection.Open throws in that
        /// case.
        /// </summary>
        public static SqlConnection Baglanti = new SqlConnection(Settings.Default.Baglanti);
        #region////////////////////////////////////Login Operations///////////////////////////////////

       
        /// <summary>
        /// SmsOnayiKaydetGuncelle reads KasiyerAdSoyad from here as the updating user; nothing in
        /// Dal assigns it, so the caller has to store the cashier that KasiyerKontrol returns.
        /// </summary>
        public static cs_Kasiyer csKasiyer;//Aktif kasiyerin bilgilerini tutacak. Bir kere login olduğu için static olarak tutarım.

        /// <summary>
        /// Looks up the cashier by password, only among cashiers with a non-empty depot code. If no
        /// row matches, the result is still Durum true with a cs_Kasiyer whose properties are all
        /// null, so callers detect a failed login by checking those fields. If several rows match,
        /// the loop keeps the last one.
        /// </summary>
        public cs_MetodDonen KasiyerKontrol(string _KasiyerSifresi)//Login olan kullanıcının tüm bilgilerini döner.
        {
            cs_MetodDonen x = new cs_MetodDonen(); //Bütün methodlar başarılı dönüyor mu kontrolü için. Durum bool değer olarak dtönüyor. Değer ise donen her türlü parametreyi aktarıyor.
            try
            {
                // rtrim strips trailing spaces before joining the names, so "Ali   " and "Veli"
                // become "Ali Veli". The left join keeps a cashier whose depot has no tbDepo row;
                // DepoAciklama is then DBNull, and ToString turns it into an empty string.
                SqlCommand cmd = new SqlCommand(@"
Select sKasiyerRumuzu as KasiyerRumuzu,
rtrim(sAdi)+' '+rtrim(sSoyadi) as KasiyerAdSoyad,
tbKasiyer.sDepo as DepoKodu,
tbDepo.sAciklama as DepoAciklama
 from tbKasiyer
left outer join tbDepo on tbDepo.sDepo=tbKasiyer.sDepo
where sSifresi=@KasiyerSifresi
and tbKasiyer.sDepo<>''
", Baglanti);
                cmd.Parameters.AddWithValue("@KasiyerSifresi", _KasiyerSifresi);
                Baglanti.Open();
                SqlDataReader rd = cmd.ExecuteReader();
                cs_Kasiyer _cs_Kasiyer = new cs_Kasiyer();
                while (rd.Read())
                {
                    _cs_Kasiyer.DepoAciklama = rd["DepoAciklama"].ToString();
                    _cs_Kasiyer.DepoKodu = rd["DepoKodu"].ToString();
                    _cs_Kasiyer.KasiyerAdSoyad = rd["KasiyerAdSoyad"].ToString();
                    _cs_Kasiyer.KasiyerRumuzu = rd["KasiyerRumuzu"].ToString();
                }
                rd.Close();
                Baglanti.Close();
                x.Durum = true;
                x.Deger = _cs_Kasiyer;
                return x;
            }
            catch (Exception ex)
            {
                // Closing here keeps the shared connection from staying open for the next call;
                // SqlConnection.Close on an already closed connection does not throw.
                Baglanti.Close();

                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        #endregion

        #region////////////////////////////////////Hanutcu Operations/////////////////////////////////

        /// <summary>
        /// Single-batch upsert on tbMSinif3 keyed by the code. The insert lists values by position
        /// (code, description, 0), so it depends on the table's column order. An existing row only
        /// gets its description changed. On success Deger stays null.
        /// </summary>
        public cs_MetodDonen HanutcuKaydet(string _HanutcuKod,string _HanutcuAciklama)//Hanutcu kayit bilgileri yoksa basic mimarisini kullanarak insert.varsa update
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
if not exists(Select * from tbMSinif3 where sSinifKodu=@HanutcuKodu)
	insert into tbMSinif3 values(@HanutcuKodu,@HanutcuAciklama,0)
else
	Update tbMSinif3 set sAciklama=@HanutcuAciklama where sSinifKodu=@HanutcuKodu", Baglanti);
                cmd.Parameters.AddWithValue("@HanutcuKodu", _HanutcuKod);
                cmd.Parameters.AddWithValue("@HanutcuAciklama", _HanutcuAciklama);
                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        /// <summary>
        /// Durum is true even when no row has that code, because the affected-row count is not
        /// checked.
        /// </summary>
        public cs_MetodDonen HanutcuSil(string _HanutcuKodu)//Hanutcu kodu gönderilir ve ilgili hanutcu kaydı silinir.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
Delete tbMSinif3 where sSinifKodu=@HanutcuKodu ", Baglanti);
                cmd.Parameters.AddWithValue("@HanutcuKodu", _HanutcuKodu);
 
                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        #endregion

        #region////////////////////////////////////Kard Operations/////////////////////////////////

        /// <summary>
        /// Upsert keyed by KartNo; only HanutcuKodu and KartNo of the argument are used. A new card
        /// is inserted by column position with the server time. An existing card is moved to the
        /// given hanutcu and its KayitTarihi is reset to now.
        /// </summary>
        public cs_MetodDonen KartKaydetGuncelle(cs_Kart _csKart)//Kayit bilgileri yoksa basic mimarisini kullanarak insert.varsa update
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
if not exists(Select * from tbkct_SadakatKarti_Kartlar where KartNo=@KartNo)
	insert into tbkct_SadakatKarti_Kartlar values(@HanutcuKodu,@KartNo,getdate())
else
	Update tbkct_SadakatKarti_Kartlar set HanutcuKodu=@HanutcuKodu,
									KayitTarihi=GETDATE() where KartNo=@KartNo
", Baglanti);
                cmd.Parameters.AddWithValue("@HanutcuKodu", _csKart.HanutcuKodu);
                cmd.Parameters.AddWithValue("@KartNo", _csKart.KartNo);
                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        /// <summary>
        /// Like HanutcuSil, an unknown card number still gives Durum true.
        /// </summary>
        public cs_MetodDonen KartSil(string _KartNo)//Kart numarası gönderilir ve ilgili kart kaydı silinir.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
Delete tbkct_SadakatKarti_Kartlar where KartNo=@KartNo
", Baglanti);
                cmd.Parameters.AddWithValue("@KartNo", _KartNo);

                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        #endregion

        #region////////////////////////////////////Country Operations/////////////////////////////////

        /// <summary>
        /// Returns the area code as a string in Deger. When no row matches, ExecuteScalar returns
        /// null and ToString on it throws, so an unknown country ends with Durum false and an error
        /// message, not an empty code. A NULL AlanKodu becomes an empty string.
        /// </summary>
        public cs_MetodDonen UlkeAlanKoduGetir(string _UlkeAciklama)// Bütün Kayıtlar GSM numaraları ile tutuluyor. Ülke telefon kodu burada tutulyor.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"  select top 1 AlanKodu from tbkct_SadakatKarti_UlkeAlanKodlari where Ulke=@UlkeAciklama", Baglanti);
                cmd.Parameters.AddWithValue("@UlkeAciklama", _UlkeAciklama);
                Baglanti.Open();
                x.Deger = cmd.ExecuteScalar().ToString();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        #endregion

        #region////////////////////////////////////Customer Operations/////////////////////////////////

        /// <summary>
        /// The inner join drops a card whose HanutcuKodu has no tbMSinif3 row, so such a card
        /// behaves as not found. Not found still gives Durum true, with a cs_Kart whose properties
        /// are all null. If KartNo matches several rows, the last one read wins.
        /// </summary>
        public cs_MetodDonen KartGetir(string _KartNo)//Kart numarası gönderilirve geriye kart numarasına ait tüm bilgiler dönülür.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
select 
ID,
HanutcuKodu,
tbMSinif3.sAciklama as HanutcuAciklama,
KartNo,
KayitTarihi
 from tbkct_SadakatKarti_Kartlar 
inner join tbMSinif3 on tbMSinif3.sSinifKodu=tbkct_SadakatKarti_Kartlar.HanutcuKodu
where KartNo=@KartNo", Baglanti);
                cmd.Parameters.AddWithValue("@KartNo", _KartNo);
          
                Baglanti.Open();
                SqlDataReader rd = cmd.ExecuteReader();
                cs_Kart _csKart = new cs_Kart();
                while (rd.Read())
                {         
                    _csKart.HanutcuAciklama = rd["HanutcuAciklama"].ToString();
                    _csKart.HanutcuKodu = rd["HanutcuKodu"].ToString();
                    _csKart.ID = rd["ID"].ToString();
                    _csKart.KartNo = rd["KartNo"].ToString();
                    _csKart.KayitTarihi = rd["KayitTarihi"].ToString();
                }
                rd.Close();
                Baglanti.Close();
                x.Durum = true;
                x.Deger = _csKart;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }

        /// <summary>
        /// Saving is left to the stored procedure. Deger receives the first column of the first row
        /// it selects, or null if it selects nothing, typed as object. The two bool flags are sent
        /// as NVarChar, so they arrive as the text "True" or "False". This is the form
        /// MusteriGetirKartNodan parses back.
        /// </summary>
        public cs_MetodDonen MusteriKaydetGuncelle(cs_Musteri _csMusteri)//Müşteri kayıt methodudur. Kayıt stored procedure ile yapılır.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"spkct_SadakatKarti_MusteriKaydet", Baglanti);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // AddWithValue with a null property sends a parameter with no value, which
                // SqlClient treats as not supplied rather than as DBNull; unset fields therefore
                // rely on the procedure having defaults.
                cmd.Parameters.AddWithValue("@MusteriKodu", _csMusteri.MusteriKodu);  
                cmd.Parameters.AddWithValue("@MagazaKodu", _csMusteri.MagazaKodu);      
                cmd.Parameters.AddWithValue("@MusteriAd", _csMusteri.MusteriAd);      
                cmd.Parameters.AddWithValue("@MusteriSoyad", _csMusteri.MusteriSoyad);      
                cmd.Parameters.AddWithValue("@KartNo", _csMusteri.KartNo);      
                cmd.Parameters.AddWithValue("@Gsm", _csMusteri.Gsm);      
                cmd.Parameters.AddWithValue("@Email", _csMusteri.Email);      
                cmd.Parameters.Add("@IsSmsGonderilebilir",SqlDbType.NVarChar).Value= _csMusteri.IsSmsGonderilebilir;      
                cmd.Parameters.Add("@IsEMailGonderilebilir",SqlDbType.NVarChar).Value= _csMusteri.IsEmailGonderilebilir;      
                cmd.Parameters.AddWithValue("@Adres1", _csMusteri.Adres1);      
                cmd.Parameters.AddWithValue("@Adres2", _csMusteri.Adres2);      
                cmd.Parameters.AddWithValue("@Semt", _csMusteri.Semt);      
                cmd.Parameters.AddWithValue("@HanutcuKodu", _csMusteri.HanutcuKodu);      
                cmd.Parameters.AddWithValue("@UlkeKodu", _csMusteri.UlkeKodu);      
                cmd.Parameters.AddWithValue("@KullaniciAdi", _csMusteri.KullaniciAdi);
                Baglanti.Open();
                x.Deger= cmd.ExecuteScalar();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        /// <summary>
        /// Joins card, customer and customer-class rows with inner joins, so a customer without a
        /// tbMusteriSinifi row is not found; not found gives Durum true with all fields null. Class
        /// codes 3 to 6 hold the hanutcu, the country and the two permission flags.
        /// </summary>
        public cs_MetodDonen MusteriGetirKartNodan(string _KartNo)//Kart numarasına göre müşteri kartını getirir.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                // The CASE turns an empty flag into 'False' so that bool.Parse below can read it.
                // Any other stored text goes through unchanged.
                SqlCommand cmd = new SqlCommand(@"
Select 
tbMusteri.lKodu as MusteriKodu,
tbMusteri.sMagaza as MagazaKodu,
tbMusteri.sAdi as MusteriAd,
tbMusteri.sSoyadi as MusteriSoyad,
tbMusteriKarti.nKartNo as KartNo,
tbMusteri.sGSM as Gsm,
tbMusteri.sEmail as Email,
tbMusteriSinifi.sSinifKodu3 as HanutcuKodu,
tbMusteriSinifi.sSinifKodu4 as UlkeKodu,
case when tbMusteriSinifi.sSinifKodu5='' then 'False' else tbMusteriSinifi.sSinifKodu5 end  as IsSmsGonderilebilir,
case when tbMusteriSinifi.sSinifKodu6='' then 'False' else tbMusteriSinifi.sSinifKodu6 end as IsEmailGonderilebilir,
tbMusteri.sEvAdresi1 as Adres1,
tbMusteri.sEvAdresi2 as Adres2,
tbMusteri.sEvSemt as Semt
 from tbMusteriKarti
inner join tbMusteri on tbMusteri.nMusteriID=tbMusteriKarti.nMusteriID
inner join tbMusteriSinifi on tbMusteriSinifi.nMusteriID=tbMusteri.nMusteriID
where tbMusteriKarti.nKartNo=@KartNo
", Baglanti);
                cmd.Parameters.AddWithValue("@KartNo", _KartNo);

                Baglanti.Open();
                SqlDataReader rd = cmd.ExecuteReader();
                cs_Musteri _csMusteri = new cs_Musteri();
                while (rd.Read())
                {
                    _csMusteri.MusteriKodu = rd["MusteriKodu"].ToString();
                    _csMusteri.MagazaKodu = rd["MagazaKodu"].ToString();
                    _csMusteri.MusteriAd = rd["MusteriAd"].ToString();
                    _csMusteri.MusteriSoyad = rd["MusteriSoyad"].ToString();
                    _csMusteri.KartNo = rd["KartNo"].ToString();
                    _csMusteri.Gsm = rd["Gsm"].ToString();
                    _csMusteri.Email = rd["Email"].ToString();
                    _csMusteri.HanutcuKodu = rd["HanutcuKodu"].ToString();
                    _csMusteri.UlkeKodu = rd["UlkeKodu"].ToString();
                    // bool.Parse accepts "True"/"False" in any letter case. Any other flag text,
                    // including an empty string from a NULL column, throws FormatException and
                    // ends the call with Durum false.
                    _csMusteri.IsSmsGonderilebilir  = bool.Parse(rd["IsSmsGonderilebilir"].ToString());
                    _csMusteri.IsEmailGonderilebilir = bool.Parse(rd["IsEmailGonderilebilir"].ToString());
                    _csMusteri.Adres1 = rd["Adres1"].ToString();
                    _csMusteri.Adres2 = rd["Adres2"].ToString();
                    _csMusteri.Semt = rd["Semt"].ToString();
                }
                rd.Close();
                Baglanti.Close();
                x.Durum = true;
                x.Deger = _csMusteri;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        /// <summary>
        /// Calls the SMS web service and returns its reply string in Deger. Durum only reports
        /// whether the call threw; the reply itself is not inspected, so an operator error code
        /// still comes back with Durum true. No database connection is used, which is why the catch
        /// closes nothing.
        /// </summary>
        public cs_MetodDonen SmsGonder(cs_SmsMesaj _csSmsMesaj)//Net giriş bilgilerini yollar. Mesajın tamamını gönderir ve operatörün döndüğü cevabı geri döner.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                smsnnClient client = new smsnnClient();
                // The single phone number is wrapped in a one-element array because the service
                // takes a list of recipients.
                string No = client.smsGonder1NV2(_csSmsMesaj.ApiUserName, _csSmsMesaj.ApiPassword, _csSmsMesaj.MesajBaslik, _csSmsMesaj.Mesaj, new string[] { _csSmsMesaj.TelefonNo }, "TR", "", "", "", 0);
                client.Close();
                x.Durum = true;
                x.Deger=No;
                return x;
            }
            catch (Exception ex)
            {
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        /// <summary>
        /// Inserts one log row by column position. The server stamps KayitTarihi with GETDATE().
        /// GuncellemeTarihi starts as '1900-01-01' until SmsOnayiKaydetGuncelle overwrites it with
        /// the confirmation time. The OnayKodu stored here is what that method later matches
        /// against.
        /// </summary>
        public cs_MetodDonen SmsLogKaydet(cs_SmsLog _csSmsLog)//Log kayıt methodudur. 
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
insert into tbkct_SadakatKarti_SmsLog values
           (@MusteriKodu
           ,@MesajBasligi
           ,@Mesaj
           ,@GsmNo
           ,@OnayKodu
           ,@IsSmsOnayi
           ,@OperatorCevap
           ,@KayitEdenKullanici
           ,GETDATE()
           ,@GuncelleyenKullanici
           ,'1900-01-01')
",Baglanti);
                cmd.Parameters.AddWithValue("@MusteriKodu", _csSmsLog.MusteriKodu);
                cmd.Parameters.AddWithValue("@MesajBasligi", _csSmsLog.MesajBasligi);
                cmd.Parameters.AddWithValue("@Mesaj", _csSmsLog.Mesaj);
                cmd.Parameters.AddWithValue("@GsmNo", _csSmsLog.GsmNo);
                cmd.Parameters.AddWithValue("@OnayKodu", _csSmsLog.OnayKodu);
                cmd.Parameters.AddWithValue("@IsSmsOnayi", _csSmsLog.IsSmsOnayi);
                cmd.Parameters.AddWithValue("@OperatorCevap", _csSmsLog.OperatorCevap);
                cmd.Parameters.AddWithValue("@KayitEdenKullanici", _csSmsLog.KayitEdenKullanici);
                cmd.Parameters.AddWithValue("@GuncelleyenKullanici", _csSmsLog.GuncelleyenKullanici);
                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        public cs_MetodDonen SmsOnayiKaydetGuncelle(string _MusteriKodu,string _SmsOnayKodu)//Sms onayını update ediyoruz.
        {
            cs_MetodDonen x = new cs_MetodDonen();
            try
            {
                SqlCommand cmd = new SqlCommand(@"
Update tbkct_SadakatKarti_SmsLog 
	set GuncellemeTarihi=getdate(),
		IsSmsOnayi=1,
		GuncelleyenKullanici=@GuncelleyenKullanici 
	where MusteriKodu=@MusteriKodu and OnayKodu=@OnayKodu

if @@ROWCOUNT > 0
	Update tbMusteriSinifi set sSinifKodu5='True' where nMusteriID =(Select top 1 nMusteriID from tbMusteri where lKodu=@MusteriKodu)
", Baglanti);
                cmd.Parameters.AddWithValue("@MusteriKodu", _MusteriKodu);
                cmd.Parameters.AddWithValue("@OnayKodu", _SmsOnayKodu);
                // If csKasiyer has not been set, this line throws before the connection is opened,
                // and the catch returns Durum false.
                cmd.Parameters.AddWithValue("@GuncelleyenKullanici",csKasiyer.KasiyerAdSoyad);
                Baglanti.Open();
                cmd.ExecuteNonQuery();
                Baglanti.Close();
                x.Durum = true;
                return x;
            }
            catch (Exception ex)
            {
                Baglanti.Close();
                x.Durum = false;
                x.Deger = ex.Message;
                return x;
            }
        }
        #endregion
    }
}
