-- Tables the ORM business layer reads. Plain SQL that SQL Server and SQLite both accept:
-- text columns, dates as 8-character yyyyMMdd strings.

-- general parameters
CREATE TABLE PCMEPGENPARAM (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	Parameter VARCHAR(250) DEFAULT '',
	Sequence VARCHAR(250) DEFAULT '',
	Module VARCHAR(250) DEFAULT '',
	Operator1 VARCHAR(250) DEFAULT '',
	Value1 VARCHAR(1000) DEFAULT '',
	Operator2 VARCHAR(250) DEFAULT '',
	Value2 VARCHAR(1000) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- object class catalogue
CREATE TABLE PCMEPORMOBJ (
	ObjectClass VARCHAR(250) DEFAULT '',
	ObjectClassDescription VARCHAR(250) DEFAULT '',
	TimeConstraint VARCHAR(250) DEFAULT '',
	GenerateIDFunction VARCHAR(250) DEFAULT '',
	LastID VARCHAR(250) DEFAULT '',
	IconHead VARCHAR(250) DEFAULT '',
	Icon VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- relations allowed between object classes
CREATE TABLE PCMEPORMOBJREL (
	ObjectClass VARCHAR(250) DEFAULT '',
	RelationType VARCHAR(250) DEFAULT '',
	RelationObjectClass VARCHAR(250) DEFAULT '',
	ATimeConstraint VARCHAR(250) DEFAULT '',
	BTimeConstraint VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- relation structure paths
CREATE TABLE PCMEPORMRELSTRPAT (
	RelationStructureCode VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	RelationDirectory VARCHAR(250) DEFAULT '',
	RelationType VARCHAR(250) DEFAULT '',
	RelationObjectClass VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- master-data tables per object class
CREATE TABLE PCMEPORMMDLIST (
	ObjectClass VARCHAR(250) DEFAULT '',
	Language VARCHAR(250) DEFAULT '',
	TableName VARCHAR(250) DEFAULT '',
	RelationStructureCode VARCHAR(250) DEFAULT ''
);

-- application settings
CREATE TABLE PCMEPAPPCONFIG (
	ConfigName VARCHAR(250) DEFAULT '',
	Active VARCHAR(250) DEFAULT '',
	Value VARCHAR(1000) DEFAULT ''
);

-- org objects
CREATE TABLE PHROM0001 (
	CompanyID VARCHAR(250) DEFAULT '',
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	ObjectID VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	ObjectDescription VARCHAR(250) DEFAULT '',
	Abbreviation VARCHAR(250) DEFAULT '',
	PositionHead VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- relationships; direction A points down the tree, B up
CREATE TABLE PHROM0002 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	ObjectID VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	RelationshipDirectory VARCHAR(250) DEFAULT '',
	RelationshipType VARCHAR(250) DEFAULT '',
	Sequence VARCHAR(250) DEFAULT '',
	RelationshipClass VARCHAR(250) DEFAULT '',
	RelationshipObject VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- unit details
CREATE TABLE PHROM0004 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	ObjectID VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	CostCenter VARCHAR(250) DEFAULT '',
	City VARCHAR(250) DEFAULT '',
	OrganizationLevel VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- position details
CREATE TABLE PHROM0006 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	ObjectID VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	CostCenter VARCHAR(250) DEFAULT '',
	EmployeeType VARCHAR(250) DEFAULT '',
	EmployeeSubType VARCHAR(250) DEFAULT '',
	CostElement VARCHAR(250) DEFAULT '',
	PositionType VARCHAR(250) DEFAULT '',
	StructureType VARCHAR(250) DEFAULT '',
	VacancyStatus VARCHAR(250) DEFAULT '',
	Job VARCHAR(250) DEFAULT '',
	WorkLocation VARCHAR(250) DEFAULT '',
	AdditionalSupervisor1 VARCHAR(250) DEFAULT '',
	AdditionalSupervisor2 VARCHAR(250) DEFAULT '',
	AdditionalSupervisor3 VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- employee personal data
CREATE TABLE PHRPA0001 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	EmployeeID VARCHAR(250) DEFAULT '',
	FullName VARCHAR(250) DEFAULT '',
	NickName VARCHAR(250) DEFAULT '',
	ExternalID VARCHAR(250) DEFAULT '',
	FirstTitle VARCHAR(250) DEFAULT '',
	LastTitle VARCHAR(250) DEFAULT '',
	Gender VARCHAR(250) DEFAULT '',
	BirthDate VARCHAR(250) DEFAULT '',
	BirthPlace VARCHAR(250) DEFAULT '',
	Nationality VARCHAR(250) DEFAULT '',
	Ethnic VARCHAR(250) DEFAULT '',
	Religion VARCHAR(250) DEFAULT '',
	MaritalStatus VARCHAR(250) DEFAULT '',
	MaritalStatusSince VARCHAR(250) DEFAULT '',
	NumberOfChildren VARCHAR(250) DEFAULT '',
	IDCard VARCHAR(250) DEFAULT '',
	Picture VARCHAR(1000) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- employee assignments and movements
CREATE TABLE PHRPA0002 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	EmployeeID VARCHAR(250) DEFAULT '',
	MovementType VARCHAR(250) DEFAULT '',
	MovementReason VARCHAR(250) DEFAULT '',
	CompanyID VARCHAR(250) DEFAULT '',
	CostCenter VARCHAR(250) DEFAULT '',
	EmployeeArea VARCHAR(250) DEFAULT '',
	EmployeeOffice VARCHAR(250) DEFAULT '',
	EmployeeStatus VARCHAR(250) DEFAULT '',
	EmployeeType VARCHAR(250) DEFAULT '',
	EmployeeSubType VARCHAR(250) DEFAULT '',
	PayrollGroup VARCHAR(250) DEFAULT '',
	Organization VARCHAR(250) DEFAULT '',
	Position VARCHAR(250) DEFAULT '',
	Job VARCHAR(250) DEFAULT '',
	SuratPerintahKerja VARCHAR(250) DEFAULT '',
	SuratKerja VARCHAR(250) DEFAULT '',
	Vendor VARCHAR(250) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- acting assignments
CREATE TABLE PHRPA0055 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	EmployeeID VARCHAR(250) DEFAULT '',
	Position VARCHAR(250) DEFAULT '',
	Organization VARCHAR(250) DEFAULT ''
);

-- applicants
CREATE TABLE PHRRC0001 (
	StartDate VARCHAR(250) DEFAULT '',
	EndDate VARCHAR(250) DEFAULT '',
	EmployeeID VARCHAR(250) DEFAULT '',
	FullName VARCHAR(250) DEFAULT '',
	NickName VARCHAR(250) DEFAULT '',
	ExternalID VARCHAR(250) DEFAULT '',
	FirstTitle VARCHAR(250) DEFAULT '',
	LastTitle VARCHAR(250) DEFAULT '',
	Gender VARCHAR(250) DEFAULT '',
	BirthDate VARCHAR(250) DEFAULT '',
	BirthPlace VARCHAR(250) DEFAULT '',
	Nationality VARCHAR(250) DEFAULT '',
	Ethnic VARCHAR(250) DEFAULT '',
	Religion VARCHAR(250) DEFAULT '',
	MaritalStatus VARCHAR(250) DEFAULT '',
	MaritalStatusSince VARCHAR(250) DEFAULT '',
	NumberOfChildren VARCHAR(250) DEFAULT '',
	IDCard VARCHAR(250) DEFAULT '',
	Picture VARCHAR(1000) DEFAULT '',
	Notes VARCHAR(1000) DEFAULT '',
	CreateBy VARCHAR(250) DEFAULT '',
	CreateDate VARCHAR(250) DEFAULT '',
	ChangeBy VARCHAR(250) DEFAULT '',
	ChangeDate VARCHAR(250) DEFAULT ''
);

-- MPP additional (draft) vacancies
CREATE TABLE PHRBUMPPADDVACANCY (
	Organization VARCHAR(250) DEFAULT '',
	Sequence VARCHAR(250) DEFAULT ''
);

-- chart templates
CREATE TABLE PHROMCHART (
	Template VARCHAR(250) DEFAULT '',
	Description VARCHAR(250) DEFAULT ''
);

-- chart colour per organization level
CREATE TABLE PHROMCHARTCOLOR (
	Template VARCHAR(250) DEFAULT '',
	OrganizationLevel VARCHAR(250) DEFAULT '',
	Color VARCHAR(250) DEFAULT ''
);

-- chart box fields: Section of a head (PositionHead 1) or staff box shows column ParamType
CREATE TABLE PHROMCHARTPARAM (
	Template VARCHAR(250) DEFAULT '',
	Active VARCHAR(250) DEFAULT '',
	PositionHead VARCHAR(250) DEFAULT '',
	Section VARCHAR(250) DEFAULT '',
	ParamType VARCHAR(250) DEFAULT ''
);

-- signed-in sessions
CREATE TABLE SUSERSESSION (
	Token VARCHAR(250) DEFAULT '',
	UserID VARCHAR(250) DEFAULT '',
	LangId VARCHAR(250) DEFAULT ''
);

-- authorisation values of a user per menu
CREATE TABLE SUSERAUTH (
	UserID VARCHAR(250) DEFAULT '',
	MenuID VARCHAR(250) DEFAULT '',
	ObjectClass VARCHAR(250) DEFAULT '',
	FieldName VARCHAR(250) DEFAULT '',
	Value VARCHAR(1000) DEFAULT ''
);

-- message texts; {0} takes the parameter
CREATE TABLE SMESSAGE (
	MessageID VARCHAR(250) DEFAULT '',
	LangId VARCHAR(250) DEFAULT '',
	MessageText VARCHAR(1000) DEFAULT ''
);

-- stored files (photos)
CREATE TABLE SFILECATALOG (
	FileName VARCHAR(250) DEFAULT '',
	FileData IMAGE
);
