// Stand-in implementation of the member service (IMember): members are rows of aa_member, read and saved by the entity service of
// the persister stand-in. A card's state (memberstate, an item of the member-state enumeration) moves by the card actions: not
// enabled -> enabled (Enabled, or a save that asks for it), enabled <-> lost (RecordLoss / UnRecordLoss), not enabled or enabled ->
// logged out (Logout; LogoutBalanceStorage pays the stored balance out against an income item first); each move is logged in
// aa_dr_membercardlog. Stored balances are kept as text: the database's encryption function dr_fn_storageencrypt keeps them as they
// are here, and DecryptString likewise. Member codes follow the code rule of the member voucher type (AA1060, sm_vouchertype).
using System;
using System.Data;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.AA.DR.Interface
{
    public class MemberService : BusinessEntityBpBase<BusinessEntityTemplate<MemberDTO>, MemberDTO>, IMember
    {
        public const string StateNotEnabled = "4A9D4144-3986-4F26-A99E-BC30402BB06C", StateEnabled = "C6CBFF38-386C-475C-ACAB-B60764F550DB",
            StateLoggedOut = "1E9E9EC5-793B-476F-A685-B9BE37B922FD", StateLost = "3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B";

        public bool CheckPwd(MemberDTO member)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(member.ID));
            object password = session.findValue("select password from aa_member where id = @id");
            return password != null && (password as string ?? "") == (member.Password ?? "");
        }

        public MemberDTO ChangePwd(MemberDTO member)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", Convert.ToString(member.ID));
            session.addParamenter("@password", member.Password ?? "");
            session.addParamenter("@ts", DateTime.Now.Ticks.ToString());
            DataTable row = session.findDataTable("update aa_member set password = @password, ts = @ts where id = @id returning id, code, name, ts");
            if (row.Rows.Count == 0)
                throw new InvalidOperationException("no member " + member.ID);
            member.Code = row.Rows[0]["code"] as string;
            member.Name = row.Rows[0]["name"] as string;
            member.Ts = (string)row.Rows[0]["ts"];
            return member;
        }

        /// <summary>The member with its level and store (the fields named are all read here).</summary>
        public MemberDTO FindById(string fields, object id)
        {
            return FindById(id);
        }

        public string GetMemberTS(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", id);
            return Convert.ToString(session.findValue("select ts from aa_member where id = @id"));
        }

        public Ufida.T.EAP.Data.UFDataTable search(string sql)
        {
            return new Ufida.T.EAP.Data.UFDataTable(DBSessionFactory.getDBSession().findDataTable(sql));
        }

        /// <summary>A new member's card is not enabled, unless the card asks for it enabled (dynamic "isEnabled") or an import keeps
        /// the state it brings ("isImport").</summary>
        public override void Create(MemberDTO member)
        {
            if (true.Equals(member.GetDynamicFieldValue("isEnabled")))
                member.MemberState = new EnumItem { Id = StateEnabled };
            else if (member.MemberState == null || !true.Equals(member.GetDynamicFieldValue("isImport")))
                member.MemberState = new EnumItem { Id = StateNotEnabled };
            member.Ts = DateTime.Now.Ticks.ToString();
            base.Create(member);
            Log(member.ID, "Create", member.MemberState.Id, null);
        }

        /// <summary>Saves the member with the state it has; a save that changed "isenabled" enables a card not yet enabled.</summary>
        public override void Update(MemberDTO member)
        {
            MemberDTO stored = Stored(member.ID);
            member.MemberState = stored.MemberState;
            member.Ts = DateTime.Now.Ticks.ToString();
            base.Update(member);
            if (member.ChangedProperty.Contains("isenabled") && stored.MemberState != null && stored.MemberState.Id == StateNotEnabled)
                Enabled(member);
        }

        public MemberDTO Enabled(MemberDTO member)
        {
            return Move(member, "Enabled", StateEnabled, null, StateNotEnabled);
        }

        /// <summary>Enables the cards of the ids that are not enabled yet; the others stay as they are.</summary>
        public void Enabled(System.Collections.IList ids)
        {
            foreach (object id in ids)
            {
                MemberDTO member = Stored(id);
                if (member.MemberState != null && member.MemberState.Id == StateNotEnabled)
                    Enabled(member);
            }
        }

        public MemberDTO RecordLoss(MemberDTO member)
        {
            return Move(member, "RecordLoss", StateLost, null, StateEnabled);
        }

        public MemberDTO UnRecordLoss(MemberDTO member)
        {
            return Move(member, "UnRecordLoss", StateEnabled, null, StateLost);
        }

        public MemberDTO Logout(MemberDTO member)
        {
            return Move(member, "Logout", StateLoggedOut, null, StateNotEnabled, StateEnabled);
        }

        /// <summary>Pays the stored balance out (booked to the income item) and logs the card out.</summary>
        public MemberDTO LogoutBalanceStorage(MemberDTO member, string incomeItemId)
        {
            MemberDTO stored = Move(member, "LogoutBalanceStorage", StateLoggedOut, incomeItemId, StateEnabled);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Convert.ToString(stored.ID));
            session.executeNonQuery("update aa_member set balancestorage = dr_fn_storageencrypt('0', 0) where id = @id");
            return FindById(stored.ID);
        }

        /// <summary>The next member code of the code rule of the member voucher type: the prefixes (level, store, district) and a serial
        /// number; empty when members are not coded automatically.</summary>
        public string GetMemberCode(string memberTypeCode, string storeCode, string districtCode)
        {
            return NextCode(memberTypeCode, storeCode, districtCode);
        }

        internal static string NextCode(params string[] prefixes)
        {
            DBSession session = DBSessionFactory.getDBSession();
            DataTable rule = session.findDataTable("select isautoencoding, serialnolength from sm_vouchertype where menucode = 'AA1060'");
            if (rule.Rows.Count == 0 || Convert.ToInt32(rule.Rows[0]["isautoencoding"]) != 1)
                return "";
            int length = Convert.ToInt32(rule.Rows[0]["serialnolength"]);
            string prefix = string.Concat(prefixes.Where(p => !string.IsNullOrEmpty(p)));
            session = DBSessionFactory.getDBSession();
            session.addParamenter("prefix", prefix);
            session.addParamenter("length", prefix.Length + length);
            object last = session.findValue("select max(code) from aa_member where length(code) = @length and left(code, length(@prefix)) = @prefix"
                + " and substring(code from length(@prefix) + 1) ~ '^[0-9]+$'");
            long serial = last == null || last == DBNull.Value ? 1 : long.Parse(((string)last).Substring(prefix.Length)) + 1;
            if (serial.ToString().Length > length)
                throw new BusinessException("UA_OutOfMaxLength", prefix, "The member codes of " + prefix + " are used up");
            return prefix + serial.ToString().PadLeft(length, '0');
        }

        /// <summary>Whether the card read belongs to a member whose card is in use (not logged out).</summary>
        public bool CheckMemberCardType(string cardCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("card", cardCode ?? "");
            session.addParamenter("out", StateLoggedOut);
            return session.getCount("aa_member", "cardcode = @card and coalesce(upper(memberstate), '') <> @out") > 0;
        }

        public void UpdateIsWritedCard(string cardCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("card", cardCode ?? "");
            session.executeNonQuery("update aa_member set iswritedcard = 1 where cardcode = @card");
        }

        /// <summary>Refuses the batch when one of the members (a list of quoted ids) came from the e-commerce platform: those allow only
        /// their level and type to change.</summary>
        public void IsMemberFromEs(string ids)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string[] list = (ids ?? "").Split(',').Select(i => i.Trim().Trim('\'').Replace("''", "'")).ToArray();
            for (int i = 0; i < list.Length; i++)
                session.addParamenter("id" + i, list[i]);
            DataTable rows = session.findDataTable("select code from aa_member where isfromes = 1 and id in (" + string.Join(",", list.Select((v, i) => "@id" + i)) + ")");
            if (rows.Rows.Count > 0)
                throw new BusinessException("Members from the e-commerce platform allow only their level and type to change: "
                    + string.Join(", ", rows.Rows.Cast<DataRow>().Select(r => r[0])));
        }

        public string DecryptString(string text)
        {
            return text;
        }

        /// <summary>The members made from the source voucher (aa_member.sourcevoucherid / sourcevouchertype), the fields named; the
        /// member is always the later document of that relation.</summary>
        public Ufida.T.EAP.Data.UFTable FindByRelation(string sourceVoucherId, string sourceVoucherType, string fields, string whereOql, int relationPosition)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("source", sourceVoucherId);
            session.addParamenter("type", sourceVoucherType ?? "");
            string select = string.IsNullOrEmpty(fields) || fields == "*" ? "*" : fields.Replace("MemberDTO.", "");
            return new Ufida.T.EAP.Data.UFTable(session.findDataTable("select " + select + " from aa_member where sourcevoucherid = @source and coalesce(sourcevouchertype, '') = @type"
                + (string.IsNullOrEmpty(whereOql) ? "" : " and (" + whereOql + ")")));
        }

        /// <summary>Moves the card of the member to the state when it is in one of the states it may leave from.</summary>
        private MemberDTO Move(MemberDTO member, string action, string state, string incomeItemId, params string[] from)
        {
            MemberDTO stored = Stored(member.ID);
            string current = stored.MemberState == null ? null : stored.MemberState.Id.ToUpperInvariant();
            if (!from.Contains(current))
                throw new BusinessException("The card of member " + stored.Code + " cannot take the action " + action + " in its state");
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Convert.ToString(stored.ID));
            session.addParamenter("state", state);
            session.addParamenter("ts", DateTime.Now.Ticks.ToString());
            session.executeNonQuery("update aa_member set memberstate = @state, ts = @ts where id = @id");
            Log(stored.ID, action, state, incomeItemId);
            return FindById(stored.ID);
        }

        private MemberDTO Stored(object id)
        {
            MemberDTO stored = FindById(id);
            if (stored == null)
                throw new BusinessException("No member " + id);
            return stored;
        }

        private static void Log(object id, string action, string state, string incomeItemId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Guid.NewGuid().ToString());
            session.addParamenter("member", Convert.ToString(id));
            session.addParamenter("action", action);
            session.addParamenter("state", state);
            session.addParamenter("item", (object)incomeItemId ?? DBNull.Value);
            session.executeNonQuery("insert into aa_dr_membercardlog (id, idmember, action, memberstate, incomeitem, balancestorage, logtime)"
                + " select @id, @member, @action, @state, @item, balancestorage, now() from aa_member where id = @member");
        }
    }
}
