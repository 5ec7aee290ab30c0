-- The main database (database\DRABELIO.mdb, a SQLite file): projects, their reports and the data files
-- of each report. Remake it with: sqlite3 src/database/DRABELIO.mdb < src/database/DRABELIO.sql

CREATE TABLE Projects (
    ProjectID int PRIMARY KEY NOT NULL,
    ProjectNameDesc varchar(255),
    TenementDesc varchar(255),
    OperatorDesc varchar(255),
    StateCode varchar(10),
    Project_Code varchar(50),
    CombindReportingNumber varchar(255),
    DatumCode varchar(50),
    ProjectionCode varchar(50),
    CoordSysCode varchar(50),
    ZoneCode varchar(50),
    VertDatum varchar(50),
    LocalGridDesc varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE ProjectHolders (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ProjectID int NOT NULL,
    HolderDesc varchar(255)
);

CREATE TABLE ProjectMaps (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ProjectID int NOT NULL,
    MapCode varchar(50)
);

-- One row (ID 1): the state code a new project starts with.
CREATE TABLE StateCode (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    StateCode varchar(10) NOT NULL DEFAULT ''
);
INSERT INTO StateCode (ID, StateCode) VALUES (1, 'WA');

CREATE TABLE Reports (
    ReportId INTEGER PRIMARY KEY AUTOINCREMENT,
    ProjectId int NOT NULL,
    ReportNameDesc varchar(255),
    StartDate datetime,
    EndDate datetime,
    ReportTypeId int,
    ReportTypeOther varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE ReportFileVerification (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ReportId int NOT NULL,
    FileName varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

-- Hole locations (TemplateTypeID 1).
CREATE TABLE Templates (
    TemplateID int NOT NULL,
    TemplateTypeID smallint NOT NULL,
    ProjectId int,
    ReportId int,
    RowsCountNum int,
    VertDatumLevel int,
    LocationMethodCode varchar(255),
    LocationMethodOther varchar(255),
    SurveyCompanyDesc varchar(255),
    CommentDesc text,
    DownholeSurveyFlag varchar(50),
    MetaFileName varchar(255),
    HoleCollarSurveyInstrument varchar(255),
    HoleCollarSurveyInstrumentOther varchar(255),
    PRIMARY KEY (TemplateID, TemplateTypeID)
);

-- The data file of each template; TemplateID names the owner row of the template type.
CREATE TABLE TemplateFiles (
    ID int PRIMARY KEY NOT NULL,
    TemplateID int NOT NULL,
    TemplateTypeId smallint NOT NULL,
    FileName varchar(255),
    NumberOfRecords int,
    File blob,
    FileType smallint
);

-- The mapped columns of a template file.
CREATE TABLE DataColumns (
    DataColumnId INTEGER PRIMARY KEY AUTOINCREMENT,
    ReportId int,
    TemplateID int NOT NULL,
    ConfigurationId int,
    TemplateTypeID smallint NOT NULL,
    DataColumnCode varchar(255),
    DataColumnOther varchar(255),
    UnitCode varchar(255),
    UnitCodeOther varchar(255),
    AccuracyNum double,
    AccuracyValue varchar(255),
    SortOrder smallint,
    AssayDesc varchar(255),
    LowerDetectLimitNum varchar(50),
    UpperDetectLimitNum varchar(50),
    PreferredFlag bit NOT NULL DEFAULT 0,
    ColumnName varchar(255),
    SampleValues text,
    AssayCompany varchar(255)
);

CREATE TABLE DrillingMethods (
    ID int PRIMARY KEY NOT NULL,
    TemplateID int NOT NULL,
    TemplateTypeID smallint NOT NULL,
    DrillingMethodCode varchar(50),
    DrillingMethodDesc varchar(255),
    DrillingMethodOther varchar(255),
    DrillingCompany varchar(255),
    Description varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE DrillholeLocationDownholSurvey (
    ID int PRIMARY KEY NOT NULL,
    DrillHoleId int NOT NULL,
    ReportId int NOT NULL,
    FileName varchar(255),
    Comments text
);

CREATE TABLE DownholeSurverySurveyCompany (
    ID int PRIMARY KEY NOT NULL,
    DownholeSurveyId int NOT NULL,
    DirectionalSurveyCompany varchar(255),
    DirectionalSurveyInstrument varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE DrillHoleSurfaceAnalysis (
    ID int PRIMARY KEY NOT NULL,
    DrillholeId int NOT NULL,
    Comments text,
    JobNumber varchar(255),
    MoreThanOneJobNumber bit
);

CREATE TABLE Assays (
    AssayID int PRIMARY KEY NOT NULL,
    TemplateID int NOT NULL,
    TemplateTypeID smallint NOT NULL,
    AssayTypeCode varchar(50),
    AssayTypeOther varchar(255),
    AssayCompanyDesc varchar(255),
    AssayCompanySpecificDesc varchar(255),
    AssayCompanyCode varchar(50),
    AssayCode varchar(50),
    ReportId int,
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE Samples (
    SampleID int PRIMARY KEY NOT NULL,
    ProjectID int NOT NULL,
    ReportId int,
    TemplateID int NOT NULL,
    TemplateTypeID smallint NOT NULL,
    SampleTypeCode varchar(50),
    SampleTypeOther varchar(255),
    SampleDesc varchar(255),
    SampleType varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

CREATE TABLE SamplePreps (
    SamplePrepID int PRIMARY KEY NOT NULL,
    ProjectID int NOT NULL,
    ReportId int,
    TemplateID int NOT NULL,
    TemplateTypeID smallint NOT NULL,
    SamplePrepCode varchar(50),
    SamplePrepDesc varchar(255),
    JobNumberCode varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

-- Downhole geological logs.
CREATE TABLE ReportGeologicalEvents (
    ID int PRIMARY KEY NOT NULL,
    ReportId int NOT NULL,
    EventType varchar(255),
    EventTypeOther varchar(255),
    DHGeologicalServeyInstrument varchar(255),
    LoggoingCodeFileName varchar(255),
    IsWaterDataIncluded bit,
    Comments text,
    GeoPhysicalSurveyCompany varchar(255)
);

CREATE TABLE ReportSurfaceAnalysis (
    TemplateId int PRIMARY KEY NOT NULL,
    ReportId int NOT NULL,
    SampleLocationMethod varchar(255),
    SampleLocationOther varchar(255),
    SurveyCompany varchar(255),
    SurfaceGeoPhysicalSurveyCompany varchar(255),
    SurfaceGeoPhysicalSurveyInstrument varchar(255),
    MoreThanOneJobNumber bit,
    LabJobNumber varchar(255),
    Comments text,
    GeochemEventCode varchar(255),
    GeochemEventCodeOther varchar(255),
    IsOnlySamples bit
);

-- The files of a report's verification list.
CREATE TABLE VerifListItems (
    VerifListItemID int PRIMARY KEY NOT NULL,
    ReportId int NOT NULL,
    ItemID int,
    FileNameDesc varchar(255),
    FileFormatCode varchar(50),
    ItemOther varchar(255),
    IsNew bit NOT NULL DEFAULT 0
);

-- Saved column-mapping configurations.
CREATE TABLE ConfigurationTable (
    ConfigurationId int PRIMARY KEY NOT NULL,
    ConfigurationName varchar(255),
    TemplateTypeId int NOT NULL
);

CREATE TABLE ConfigurationColumnsTable (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ConfigurationId int NOT NULL,
    ColumnName varchar(255),
    DataColumnCode varchar(255),
    DataColumnOther varchar(255),
    UnitCode varchar(255),
    UnitCodeOther varchar(255),
    AccuracyNum double NOT NULL DEFAULT 0,
    AccuracyValue varchar(255),
    AssayDesc varchar(255),
    LowerDetectLimitNum varchar(50),
    UpperDetectLimitNum varchar(50),
    PreferredFlag bit NOT NULL DEFAULT 0,
    AssayCompany varchar(255)
);
