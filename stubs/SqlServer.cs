// Stand-in for Microsoft SQL Server, not the real server: it speaks the part of TDS 7.4 that
// System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batch, RPC) and runs the T-SQL
// it gets on an in-memory SQLite database, rewriting only the forms that this project's SQL uses.
// Every column goes out as nvarchar text. Requests are served one at a time.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace StandIns
{
    record Sonuc(string[]? Kolonlar, List<object?[]> Satirlar, long Sayi);

    class SqlServer
    {
        static readonly HashSet<string> Baslayanlar = new() { "if", "else", "begin", "end", "insert", "update", "delete", "select" };
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly SqliteConnection db = new("Data Source=:memory:");
        readonly Dictionary<string, string> prosedurler = new(StringComparer.OrdinalIgnoreCase);
        long rowCount;

        public SqlServer() => db.Open();

        // A script: batches split by GO lines; `create procedure` is kept to be run by name.
        public void RunScript(string script)
        {
            script = Regex.Replace(script, @"^\s*--.*$", "", RegexOptions.Multiline);
            foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                var proc = Regex.Match(batch, @"^\s*create\s+proc(?:edure)?\s+(\w+).*?\bas\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (proc.Success)
                    prosedurler[proc.Groups[1].Value] = proc.Groups[2].Value;
                else
                    Run(batch, new(), new());
            }
        }

        public void Run(string sql, Dictionary<string, object?> degerler, List<Sonuc> sonuclar)
        {
            var komutlar = Bol(sql);
            for (int i = 0; i < komutlar.Count;)
                i = Adim(komutlar, i, true, degerler, sonuclar);
        }

        static string Bas(string komut) => Regex.Match(komut, @"\w+").Value.ToLowerInvariant();

        static bool Kelime(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@';

        // Statements are not separated by ';': a keyword of Baslayanlar outside parentheses and CASE starts
        // a new one, except a SELECT that follows an INSERT.
        static List<string> Bol(string sql)
        {
            var komutlar = new List<string>();
            int basla = 0, parantez = 0, caseler = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    i = sql.IndexOf('\'', i + 1);
                else if (c == '(')
                    parantez++;
                else if (c == ')')
                    parantez--;
                else if (Kelime(c) && (i == 0 || !Kelime(sql[i - 1])))
                {
                    int son = i;
                    while (son < sql.Length && Kelime(sql[son]))
                        son++;
                    string kelime = sql[i..son].ToLowerInvariant();
                    if (kelime == "case")
                        caseler++;
                    else if (kelime == "end" && caseler > 0)
                        caseler--;
                    else if (parantez == 0 && caseler == 0 && Baslayanlar.Contains(kelime) && !(kelime == "select" && Bas(sql[basla..i]) == "insert"))
                    {
                        if (sql[basla..i].Trim() != "")
                            komutlar.Add(sql[basla..i]);
                        basla = i;
                    }
                    i = son - 1;
                }
            }
            if (sql[basla..].Trim() != "")
                komutlar.Add(sql[basla..]);
            return komutlar;
        }

        // Runs the statement, the IF or the BEGIN...END block at i, live or only skipped, and returns the index after it.
        int Adim(List<string> komutlar, int i, bool canli, Dictionary<string, object?> degerler, List<Sonuc> sonuclar)
        {
            switch (Bas(komutlar[i]))
            {
                case "begin":
                    for (i++; Bas(komutlar[i]) != "end";)
                        i = Adim(komutlar, i, canli, degerler, sonuclar);
                    return i + 1;
                case "if":
                    bool kosul = canli && Kosul(komutlar[i].Trim()[2..], degerler);
                    i = Adim(komutlar, i + 1, kosul, degerler, sonuclar);
                    if (i < komutlar.Count && Bas(komutlar[i]) == "else")
                        i = Adim(komutlar, i + 1, canli && !kosul, degerler, sonuclar);
                    return i;
            }
            if (canli)
                sonuclar.Add(Calistir(komutlar[i], degerler));
            return i + 1;
        }

        bool Kosul(string kosul, Dictionary<string, object?> degerler)
        {
            // Only IF conditions get @@ROWCOUNT replaced with a number here; in any other
            // statement it reaches SQLite unchanged, while SQL Server allows it anywhere.
            kosul = Regex.Replace(kosul, "@@ROWCOUNT", rowCount.ToString(), RegexOptions.IgnoreCase);
            return Convert.ToInt64(Calistir("select " + kosul, degerler).Satirlar[0][0]) != 0;
        }

        Sonuc Calistir(string komut, Dictionary<string, object?> degerler)
        {
            using var cmd = db.CreateCommand();
            cmd.CommandText = Cevir(komut);
            // Every parameter value reaches SQLite as a string or null, because only NVARCHAR
            // parameters are read; SQL Server keeps each parameter's declared type.
            foreach (var (ad, deger) in degerler)
                cmd.Parameters.AddWithValue(ad, deger ?? DBNull.Value);
            using var rd = cmd.ExecuteReader();
            var satirlar = new List<object?[]>();
            while (rd.Read())
            {
                var satir = new object?[rd.FieldCount];
                rd.GetValues(satir!);
                satirlar.Add(satir);
            }
            string[]? kolonlar = rd.FieldCount > 0 ? Enumerable.Range(0, rd.FieldCount).Select(rd.GetName).ToArray() : null;
            rowCount = kolonlar != null ? satirlar.Count : rd.RecordsAffected;
            return new Sonuc(kolonlar, satirlar, rowCount);
        }

        // T-SQL to SQLite, for the forms that this project's SQL uses.
        string Cevir(string sql)
        {
            var parcalar = Regex.Split(sql.Trim(), "('(?:[^']|'')*')");
            for (int k = 0; k < parcalar.Length; k += 2)
            {
                string p = parcalar[k];
                if (k + 1 < parcalar.Length)
                    p = Regex.Replace(p, @"\+\s*$", "|| ");
                if (k > 0)
                    p = Regex.Replace(p, @"^\s*\+", " ||");
                p = Regex.Replace(p, @"getdate\(\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
                p = Regex.Replace(p, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)", "integer primary key autoincrement", RegexOptions.IgnoreCase);
                parcalar[k] = p;
            }
            sql = Regex.Replace(string.Concat(parcalar), @"^delete\s+(?!from\b)", "delete from ", RegexOptions.IgnoreCase);
            Match top;
            while ((top = Regex.Match(sql, @"\btop\s+(\d+)\s", RegexOptions.IgnoreCase)).Success)
            {
                int son = top.Index, parantez = 0;
                for (; son < sql.Length; son++)
                {
                    if (sql[son] == '\'')
                        son = sql.IndexOf('\'', son + 1);
                    else if (sql[son] == '(')
                        parantez++;
                    else if (sql[son] == ')' && --parantez < 0)
                        break;
                }
                sql = sql[..top.Index] + sql[(top.Index + top.Length)..son] + " limit " + top.Groups[1].Value + sql[son..];
            }
            var insert = Regex.Match(sql, @"^insert\s+into\s+(\w+)\s+values", RegexOptions.IgnoreCase);
            if (insert.Success)
            {
                // SQL Server leaves the identity column out of an insert without a column list.
                using var cmd = db.CreateCommand();
                cmd.CommandText = "select name from pragma_table_info($tablo) where not (pk > 0 and type = 'INTEGER')";
                cmd.Parameters.AddWithValue("$tablo", insert.Groups[1].Value);
                var kolonlar = new List<string>();
                using (var rd = cmd.ExecuteReader())
                    while (rd.Read())
                        kolonlar.Add(rd.GetString(0));
                sql = $"insert into {insert.Groups[1].Value}({string.Join(",", kolonlar)}) values" + sql[insert.Length..];
            }
            return sql;
        }

        // One connection of SqlClient: each request is read whole, answered whole.
        public void Serve(TcpClient client)
        {
            using var stream = client.GetStream();
            try
            {
                while (true)
                {
                    var istek = new MemoryStream();
                    var baslik = new byte[8];
                    do
                    {
                        stream.ReadExactly(baslik);
                        var parca = new byte[(baslik[2] << 8 | baslik[3]) - 8];
                        stream.ReadExactly(parca);
                        istek.Write(parca);
                    } while ((baslik[1] & 1) == 0);
                    byte[] cevap;
                    lock (this)
                        cevap = Cevapla(baslik[0], istek.ToArray());
                    for (int p = 0; p == 0 || p < cevap.Length; p += 4088)
                    {
                        int n = Math.Min(4088, cevap.Length - p);
                        stream.Write(new byte[] { 0x04, (byte)(p + n >= cevap.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 });
                        stream.Write(cevap, p, n);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        byte[] Cevapla(byte tip, byte[] istek)
        {
            var o = new MemoryStream();
            var w = new BinaryWriter(o);
            switch (tip)
            {
                case 0x12: // PRELOGIN: version 15.0, encryption not supported
                    return new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2 };
                case 0x10: // LOGIN7: any login is accepted
                    w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                    w.Write(Collation);
                    w.Write((byte)0);
                    var ad = Encoding.Unicode.GetBytes("SQL Server stand-in");
                    w.Write((byte)0xAD);
                    w.Write((ushort)(10 + ad.Length));
                    w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(ad.Length / 2) });
                    w.Write(ad);
                    w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
                    Done(w, 0xFD, 0, 0);
                    return o.ToArray();
            }
            var sonuclar = new List<Sonuc>();
            string? hata = null;
            try
            {
                int p = BitConverter.ToInt32(istek, 0);
                if (tip == 0x01)
                    Run(Encoding.Unicode.GetString(istek, p, istek.Length - p), new(), sonuclar);
                else
                {
                    int adUzunluk = BitConverter.ToUInt16(istek, p);
                    // A procedure given by number runs only when that number is 10. Any other
                    // number leaves the name empty and fails the lookup below, while SQL Server
                    // runs the system procedure that the number names.
                    string prosedur = adUzunluk == 0xFFFF ? (BitConverter.ToUInt16(istek, p + 2) == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(istek, p + 2, adUzunluk * 2);
                    p += 4 + (adUzunluk == 0xFFFF ? 2 : adUzunluk * 2);
                    var degerler = new Dictionary<string, object?>();
                    while (p < istek.Length)
                    {
                        // Name, status, then NVARCHAR: max length, collation, length (0xFFFF for NULL), text.
                        string ad = Encoding.Unicode.GetString(istek, p + 1, istek[p] * 2);
                        p += 1 + istek[p] * 2 + 2;
                        // A parameter of any other type ends the request with an error here, while
                        // SQL Server also accepts typed parameters such as int or bit.
                        if (istek[p - 1] != 0xE7)
                            throw new NotSupportedException($"parameter {ad}: type 0x{istek[p - 1]:X2}");
                        int uzunluk = BitConverter.ToUInt16(istek, p + 7);
                        p += 9;
                        degerler.TryAdd(ad, uzunluk == 0xFFFF ? null : Encoding.Unicode.GetString(istek, p, uzunluk));
                        p += uzunluk == 0xFFFF ? 0 : uzunluk;
                    }
                    string? sql;
                    if (prosedur.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    {
                        // @stmt and @params come first, without names: TryAdd kept @stmt.
                        sql = (string)degerler[""]!;
                        degerler.Remove("");
                    }
                    else if (!prosedurler.TryGetValue(prosedur, out sql))
                        throw new InvalidOperationException($"Could not find stored procedure '{prosedur}'.");
                    Run(sql, degerler, sonuclar);
                }
            }
            catch (Exception ex)
            {
                hata = ex.Message;
            }
            byte ic = tip == 0x01 ? (byte)0xFD : (byte)0xFF;
            foreach (var sonuc in sonuclar)
            {
                if (sonuc.Kolonlar != null)
                {
                    w.Write((byte)0x81);
                    w.Write((ushort)sonuc.Kolonlar.Length);
                    foreach (var kolon in sonuc.Kolonlar)
                    {
                        w.Write(new byte[] { 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F });
                        w.Write(Collation);
                        w.Write((byte)kolon.Length);
                        w.Write(Encoding.Unicode.GetBytes(kolon));
                    }
                    foreach (var satir in sonuc.Satirlar)
                    {
                        w.Write((byte)0xD1);
                        foreach (var deger in satir)
                        {
                            var metin = deger is null or DBNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(deger, CultureInfo.InvariantCulture)!);
                            w.Write((ushort)(metin?.Length ?? 0xFFFF));
                            w.Write(metin ?? Array.Empty<byte>());
                        }
                    }
                }
                Done(w, ic, 0x11, sonuc.Sayi);
            }
            if (hata != null)
            {
                var mesaj = Encoding.Unicode.GetBytes(hata);
                w.Write((byte)0xAA);
                w.Write((ushort)(14 + mesaj.Length));
                // Every failure is reported with this one error number, while SQL Server gives
                // each kind of error its own number.
                w.Write(50000);
                w.Write(new byte[] { 1, 16 });
                w.Write((ushort)(mesaj.Length / 2));
                w.Write(mesaj);
                w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
            }
            Done(w, tip == 0x01 ? (byte)0xFD : (byte)0xFE, (ushort)(hata != null ? 2 : 0), 0);
            return o.ToArray();
        }

        static void Done(BinaryWriter w, byte token, ushort durum, long sayi)
        {
            w.Write(token);
            w.Write(durum);
            w.Write((ushort)0);
            w.Write(sayi);
        }
    }
}
