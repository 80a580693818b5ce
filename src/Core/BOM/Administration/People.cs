using System;
using System.Collections.Generic;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Administration
{
    /// <summary>
    /// A technician (table WORKSTAT). Other objects refer to technicians by name through
    /// <see cref="TechnicianInfo"/>; the escalation technician is kept the same way.
    /// </summary>
    [Table("WORKSTAT")]
    public class Technician
    {
        [Column("WS_NUM", Key = true)]
        public int Id { get; set; }

        [Column("NAME")]
        public string Name { get; set; }

        [Column("LOGINNAME")]
        public string LoginName { get; set; }

        [Column("EMAIL")]
        public string EmailAddress { get; set; }

        [Column("RATE")]
        public double? Rate { get; set; }

        [Column("ESCALATIONTECHNICIAN")]
        public string EscalationTechnicianName { get; set; }

        /// <summary>
        /// Whom work orders of this technician are escalated to; null when nobody is named.
        /// </summary>
        public EscalationInfo EscalationInfo
        {
            get
            {
                return String.IsNullOrEmpty(EscalationTechnicianName) ? null : new EscalationInfo(new TechnicianInfo(EscalationTechnicianName));
            }
        }

        public TechnicianInfo ToTechnicianInfo()
        {
            return new TechnicianInfo(Name);
        }
    }

    public class EscalationInfo
    {
        public EscalationInfo(TechnicianInfo technician)
        {
            Technician = technician;
        }

        public TechnicianInfo Technician { get; private set; }
    }

    /// <summary>
    /// A technician named by its name; two infos are equal when their names are (ignoring case).
    /// </summary>
    public class TechnicianInfo : TextKeyedInfo<TechnicianInfo>
    {
        public TechnicianInfo(string name)
        {
            Name = name;
        }

        /// <param name="loginName">Not kept: a technician is named by its name.</param>
        public TechnicianInfo(string name, string loginName)
            : this(name)
        {
        }

        public string Name { get; private set; }

        protected override string Key
        {
            get { return Name; }
        }
    }

    public class TechnicianCollection : List<Technician>
    {
        public TechnicianCollection()
        {
        }

        public TechnicianCollection(IEnumerable<Technician> technicians)
            : base(technicians)
        {
        }
    }

    /// <summary>
    /// A user / requestor (table TIUSER). Department, department number and location are kept by
    /// name, as the work orders keep them.
    /// </summary>
    [Table("TIUSER")]
    public class User : UserWithInvoiceInfo
    {
        [Column("FULLNAME")]
        public string FullName { get; set; }

        [Column("DISPLAYNAME")]
        public string DisplayName { get; set; }

        [Column("EMAIL")]
        public string EmailAddress { get; set; }

        public UserEmailAddress Email
        {
            get { return new UserEmailAddress(EmailAddress); }
        }

        public override string ToString()
        {
            return FullName;
        }
    }

    /// <summary>
    /// The part of a user that billing and policy matching read: location, department, department
    /// number and phone.
    /// </summary>
    public class UserWithInvoiceInfo
    {
        [Column("USERID", Key = true)]
        public int Id { get; set; }

        [Column("PHONE")]
        public string PhoneNumber { get; set; }

        [Column("DEPARTMENT")]
        public string DepartmentName { get; set; }

        [Column("DEPARTMENTNUMBER")]
        public string DepartmentNumberValue { get; set; }

        [Column("LOCATION")]
        public string LocationName { get; set; }

        public UserPhoneNumber Phone
        {
            get { return new UserPhoneNumber(PhoneNumber); }
        }

        public DepartmentInfo Department
        {
            get { return String.IsNullOrEmpty(DepartmentName) ? null : new DepartmentInfo(DepartmentName, DepartmentNumberValue); }
        }

        public DepartmentNumberInfo DepartmentNumber
        {
            get { return String.IsNullOrEmpty(DepartmentNumberValue) ? null : new DepartmentNumberInfo(DepartmentNumberValue); }
        }

        public LocationInfo Location
        {
            get { return String.IsNullOrEmpty(LocationName) ? null : new LocationInfo(LocationName); }
        }
    }

    public class UserPhoneNumber
    {
        public UserPhoneNumber(string number)
        {
            Number = number;
        }

        public string Number { get; private set; }
    }

    public class UserEmailAddress
    {
        public UserEmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }

    public class UserCollection : List<User>
    {
        public UserCollection()
        {
        }

        public UserCollection(IEnumerable<User> users)
            : base(users)
        {
        }
    }
}
