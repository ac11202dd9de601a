namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.2-31219")]
    public sealed class AddPallExFields : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddPallExFields));

        public override void Up()
        {
            AddColumn("dbo.Accounts", "SurchargeType", c => c.Short(nullable: false));
            AddColumn("dbo.Accounts", "Currency", c => c.Short(nullable: false));
            AddColumn("dbo.Consignments", "OsPallets", c => c.Short(nullable: false));
            AddColumn("dbo.Consignments", "PalletType", c => c.String(maxLength: 10));
            AddColumn("dbo.Consignments", "RestrictedAccess", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "OsPalletDimensions", c => c.String());
            AddColumn("dbo.ServiceSurcharges", "ConsignmentType", c => c.Short(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "PalletDistributor", c => c.Short(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "DaySpecific", c => c.Boolean(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "TimeSpecific", c => c.Boolean(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "SpecificWeekDay", c => c.Short(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "AllowBookin", c => c.Boolean(nullable: false));
            AddColumn("dbo.ServiceSurcharges", "ReceiptDisplay", c => c.String(maxLength: 2));
            AddColumn("dbo.ServiceSurcharges", "ListOrder", c => c.Short(nullable: false));
            AlterColumn("dbo.ServiceSurcharges", "ServiceCode", c => c.String(maxLength: 10));

            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES ( 1, 1,'ND',1,'','','Next Day',1,3,0,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (2, 1,'ND3PM',1,'','','Next Day by 3pm',1,3,0,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay]) 
                VALUES ( 3,1,'NDAM',1,'','','Next Day AM',1,3,0,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES ( 4,1,'ND9AM',1,'','','Next Day 9am',1,3,0,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (5,1,'NDBY',1,'','','Next Day by',1,3,0,0,1,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (6,1,'NDTIME',1,'','','Next Day Specific Time',1,3,0,0,1,'@')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (7,1,'EC',1,'','','Economy',1,3,1,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (8,1,'ECDAY',1,'','','Economy Specific Day',1,3,0,1,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (9,1,'EC3PM',1,'','','Economy by 3pm',1,3,1,1,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (10,1,'ECAM',1,'','','Economy AM',1,3,1,1,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (11,1,'ECBY',1,'','','Economy by',1,3,0,1,1,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (12,1,'ECTIME',1,'','','Economy Specific Time',1,3,0,1,1,'@')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (13,1,'SAT',1,'','','Saturday AM',1,3,0,0,0,'by')");
            Sql(@"INSERT INTO [dbo].[ServiceSurcharges] (
                    [ListOrder],
	                [Region] ,
	                [ServiceCode],
	                [ServiceStatus],
	                [SurchargeCode],
	                [ShortText],
	                [Description],
                    [PalletDistributor],
                    [ConsignmentType],
                    [AllowBookin],
                    [DaySpecific],
                    [TimeSpecific],
                    [ReceiptDisplay])
                VALUES (14,1,'EUR',1,'','','European Service',1,3,1,1,0,'by')");
        }
        
        public override void Down()
        {
            Sql(@"DELETE FROM [dbo].[ServiceSurcharges] WHERE [PalletDistributor]=1");

            AlterColumn("dbo.ServiceSurcharges", "ServiceCode", c => c.String(maxLength: 1));
            DropColumn("dbo.ServiceSurcharges", "ListOrder");
            DropColumn("dbo.ServiceSurcharges", "ReceiptDisplay");
            DropColumn("dbo.ServiceSurcharges", "AllowBookin");
            DropColumn("dbo.ServiceSurcharges", "SpecificWeekDay");
            DropColumn("dbo.ServiceSurcharges", "TimeSpecific");
            DropColumn("dbo.ServiceSurcharges", "DaySpecific");
            DropColumn("dbo.ServiceSurcharges", "PalletDistributor");
            DropColumn("dbo.ServiceSurcharges", "ConsignmentType");
            DropColumn("dbo.Consignments", "OsPalletDimensions");
            DropColumn("dbo.Consignments", "RestrictedAccess");
            DropColumn("dbo.Consignments", "PalletType");
            DropColumn("dbo.Consignments", "OsPallets");
            DropColumn("dbo.Accounts", "Currency");
            DropColumn("dbo.Accounts", "SurchargeType");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201504281530201_AddPall-ExFields"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
