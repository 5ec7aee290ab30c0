-- The reference database (database\DRABELIORef.mdb, a SQLite file): the codes and lists the program offers.
-- Remake it with: sqlite3 src/database/DRABELIORef.mdb < src/database/DRABELIORef.sql
-- Lists without an id are read in the order given here (rowid).

CREATE TABLE REF_States (
    StateCode varchar(10) PRIMARY KEY NOT NULL,
    UseMapCode bit NOT NULL DEFAULT 1
);
INSERT INTO REF_States (StateCode, UseMapCode) VALUES
    ('WA', 1), ('NT', 1), ('SA', 1), ('QLD', 1), ('NSW', 1), ('VIC', 1), ('TAS', 1);

-- Tenement and combined reporting numbers of each state (.NET patterns, matched ignoring case).
CREATE TABLE REF_StateTenCode (
    StateCode varchar(10) PRIMARY KEY NOT NULL,
    TenementExxpression varchar(255),
    CombRepExpression varchar(255),
    FootNoteForTenement varchar(255),
    FootNoteForCombRep varchar(255),
    CombindReport bit
);
INSERT INTO REF_StateTenCode VALUES
    ('WA', '^[EPMLGR]\s?\d{2}/\d{1,5}$', '^C\s?\d{1,4}/\d{4}$',
     'Type letter, mining district and number, e.g. E 70/1234 or M15/1101', 'Combined reporting number and year, e.g. C123/2012', 1),
    ('NT', '^(EL|ELR|ML|MLN|EMEL|ERL)\s?\d{1,5}$', '^GR\s?\d{1,4}(/\d{2})?$',
     'Title type and number, e.g. EL 23456 or ML 30567', 'Group reporting number, e.g. GR123/09', 1),
    ('SA', '^(EL|ML|MC|EML|RL)\s?\d{1,5}$', NULL, 'Licence type and number, e.g. EL 5678', NULL, 0),
    ('QLD', '^(EPM|EPC|MDL|ML)\s?\d{1,6}$', NULL, 'Permit type and number, e.g. EPM 25123', NULL, 0),
    ('NSW', '^(EL|ML|MPL|AL|PLL)\s?\d{1,5}$', NULL, 'Title type and number, e.g. EL 8123', NULL, 0),
    ('VIC', '^(EL|MIN|RL|PL)\s?\d{1,6}$', NULL, 'Licence type and number, e.g. EL 5123 or MIN 5001', NULL, 0),
    ('TAS', '^(EL|ML|RL)\s?\d{1,3}/\d{4}$', NULL, 'Licence type, number and year, e.g. EL 12/2010', NULL, 0);

-- Id 0 is the placeholder; the other ids are those of enums\DrabelioDatums.
CREATE TABLE REF_Datums (
    Id int PRIMARY KEY NOT NULL,
    DatumCode varchar(50) NOT NULL
);
INSERT INTO REF_Datums VALUES (0, 'Please Select'), (1, 'WGS84'), (3, 'GDA94'), (4, 'AGD84'), (5, 'AGD66');

-- Ids of enums\DrabelioCoordSys.
CREATE TABLE REF_CoordSys (
    Id int PRIMARY KEY NOT NULL,
    CoordsysCode varchar(50) NOT NULL
);
INSERT INTO REF_CoordSys VALUES (0, 'Please Select'), (1, 'Latitude/Longitude'), (2, 'Easting/Northing');

-- Ids of enums\DrabelioProjections.
CREATE TABLE REF_Projections (
    Id int PRIMARY KEY NOT NULL,
    ProjectionCode varchar(50) NOT NULL
);
INSERT INTO REF_Projections VALUES
    (0, 'Please Select'), (1, 'Non-Projected'), (2, 'UTM'), (3, 'Lambert Conformal Conic'), (4, 'Albers Equal Area'),
    (5, 'MGA'), (6, 'AMG');

-- Id 1 goes with the non-projected system; the UTM/MGA/AMG zones of Australia follow.
CREATE TABLE REF_Zones (
    Id int PRIMARY KEY NOT NULL,
    ZoneCode varchar(50) NOT NULL
);
INSERT INTO REF_Zones VALUES
    (0, 'Please Select'), (1, 'Non-Projected'), (2, '49'), (3, '50'), (4, '51'), (5, '52'), (6, '53'), (7, '54'), (8, '55'),
    (9, '56');

CREATE TABLE REF_VertDatums (
    Id int PRIMARY KEY NOT NULL,
    DatumCode varchar(50) NOT NULL
);
INSERT INTO REF_VertDatums VALUES (0, 'Please Select'), (1, 'AHD'), (2, 'WGS84 Ellipsoid'), (3, 'Local');

-- 1:250 000 sheets and, under them (ParentMapCode), their 1:100 000 sheets.
CREATE TABLE REF_Maps (
    MapCode varchar(50) PRIMARY KEY NOT NULL,
    ParentMapCode varchar(50),
    MapName varchar(100),
    MapScale varchar(10),
    State varchar(10) NOT NULL
);
INSERT INTO REF_Maps VALUES
    ('SH 50-14', NULL, 'PERTH', '250', 'WA'),
    ('2034', 'SH 50-14', 'PERTH', '100', 'WA'),
    ('SH 51-09', NULL, 'KALGOORLIE', '250', 'WA'),
    ('3136', 'SH 51-09', 'KALGOORLIE', '100', 'WA'),
    ('3137', 'SH 51-09', 'BARDOC', '100', 'WA'),
    ('SD 52-04', NULL, 'DARWIN', '250', 'NT'),
    ('5073', 'SD 52-04', 'DARWIN', '100', 'NT'),
    ('SF 53-14', NULL, 'ALICE SPRINGS', '250', 'NT'),
    ('5650', 'SF 53-14', 'ALICE SPRINGS', '100', 'NT'),
    ('SI 54-09', NULL, 'ADELAIDE', '250', 'SA'),
    ('6628', 'SI 54-09', 'ADELAIDE', '100', 'SA'),
    ('SF 54-01', NULL, 'MOUNT ISA', '250', 'QLD'),
    ('6756', 'SF 54-01', 'MOUNT ISA', '100', 'QLD'),
    ('SG 56-15', NULL, 'BRISBANE', '250', 'QLD'),
    ('9543', 'SG 56-15', 'BRISBANE', '100', 'QLD'),
    ('SH 54-15', NULL, 'BROKEN HILL', '250', 'NSW'),
    ('7134', 'SH 54-15', 'BROKEN HILL', '100', 'NSW'),
    ('SH 55-14', NULL, 'COBAR', '250', 'NSW'),
    ('8035', 'SH 55-14', 'COBAR', '100', 'NSW'),
    ('SJ 55-01', NULL, 'BENDIGO', '250', 'VIC'),
    ('7724', 'SJ 55-01', 'BENDIGO', '100', 'VIC'),
    ('SJ 54-08', NULL, 'BALLARAT', '250', 'VIC'),
    ('7622', 'SJ 54-08', 'BALLARAT', '100', 'VIC'),
    ('SK 55-11', NULL, 'HOBART', '250', 'TAS'),
    ('8312', 'SK 55-11', 'HOBART', '100', 'TAS');

-- The report combo reads the rows by position: "Other" is the fifth (index 4).
CREATE TABLE REF_ReportTypes (
    ReportTypeId int PRIMARY KEY NOT NULL,
    ReportTypeDescription varchar(100) NOT NULL
);
INSERT INTO REF_ReportTypes VALUES (1, 'Annual'), (2, 'Final'), (3, 'Partial Surrender'), (4, 'Combined Annual'), (5, 'Other');

CREATE TABLE REF_HoleCollarSurveyInstruments (
    Id int PRIMARY KEY NOT NULL,
    Name varchar(100) NOT NULL
);
INSERT INTO REF_HoleCollarSurveyInstruments VALUES
    (0, 'Please Select'), (1, 'Handheld GPS'), (2, 'Differential GPS'), (3, 'RTK GPS'), (4, 'Total Station'),
    (5, 'Other (specify)');

CREATE TABLE REF_DrillingMethodCodes (
    DrillingMethodCode varchar(10) PRIMARY KEY NOT NULL,
    DrillingMethodDesc varchar(100) NOT NULL
);
INSERT INTO REF_DrillingMethodCodes VALUES
    ('AC', 'Air core'), ('AUG', 'Auger'), ('DD', 'Diamond core'), ('PERC', 'Percussion'), ('RAB', 'Rotary air blast'),
    ('RC', 'Reverse circulation'), ('RCD', 'Reverse circulation with diamond tail'), ('OTH', 'Other (specify)');

CREATE TABLE REF_LocationMethodCodes (
    TemplateTypeID smallint NOT NULL,
    LocationMethodCode varchar(100) NOT NULL,
    PRIMARY KEY (TemplateTypeID, LocationMethodCode)
);
INSERT INTO REF_LocationMethodCodes VALUES
    (5, 'Handheld GPS'), (5, 'Differential GPS'), (5, 'Surveyed'), (5, 'Digitised from map'), (5, 'Other? - define:');

-- OTH and LS take the laboratory's own code.
CREATE TABLE REF_AssayTypeCodes (
    AssayTypeCode varchar(10) PRIMARY KEY NOT NULL,
    AssayTypeDesc varchar(100) NOT NULL
);
INSERT INTO REF_AssayTypeCodes VALUES
    ('FA', 'Fire assay'), ('AR', 'Aqua regia digest'), ('4A', 'Four acid digest'), ('XRF', 'X-ray fluorescence, fused bead'),
    ('BLEG', 'Bulk leach extractable gold'), ('LS', 'Laboratory specific method'), ('OTH', 'Other');

CREATE TABLE REF_SampleTypeCodes (
    TemplateTypeID smallint NOT NULL,
    SampleTypeCode varchar(10) NOT NULL,
    SampleTypeDesc varchar(100) NOT NULL,
    PRIMARY KEY (TemplateTypeID, SampleTypeCode)
);
INSERT INTO REF_SampleTypeCodes VALUES
    (4, 'RC', 'RC chips'), (4, 'HC', 'Half core'), (4, 'QC', 'Quarter core'), (4, 'COMP', 'Composite'), (4, 'OTH', 'Other'),
    (5, 'SOIL', 'Soil'), (5, 'SS', 'Stream sediment'), (5, 'RK', 'Rock chip'), (5, 'LAG', 'Lag'), (5, 'OTH', 'Other');

CREATE TABLE REF_GeollogicalEvents (
    EventType varchar(100) PRIMARY KEY NOT NULL
);
INSERT INTO REF_GeollogicalEvents VALUES
    ('Geology'), ('Alteration'), ('Mineralisation'), ('Structure'), ('Geotechnical'), ('Other (specify)');

CREATE TABLE REF_GeochemistryEvents (
    GeochemEventCode varchar(100) PRIMARY KEY NOT NULL
);
INSERT INTO REF_GeochemistryEvents VALUES
    ('All Surface Geochemistry'), ('Soil Sampling'), ('Stream Sediment Sampling'), ('Rock Chip Sampling'), ('Other (specify)');

-- The activities of the file verification list; ItemID 0 is what a newly listed file has before one is chosen.
CREATE TABLE REF_VerifListItems (
    ItemID int PRIMARY KEY NOT NULL,
    Category1 varchar(100) NOT NULL,
    Category2 varchar(100),
    Description varchar(255) NOT NULL
);
INSERT INTO REF_VerifListItems VALUES
    (0, 'None', NULL, 'Please Select'),
    (1, 'Drilling', NULL, 'Drill hole locations'),
    (2, 'Drilling', NULL, 'Downhole surveys'),
    (3, 'Drilling', 'Logging', 'Geological logs'),
    (4, 'Drilling', 'Geochemistry', 'Downhole analyses'),
    (5, 'Geochemistry', 'Surface', 'Surface analyses'),
    (6, 'Geophysics', 'Airborne', 'Airborne magnetics and radiometrics'),
    (7, 'Geophysics', 'Ground', 'Ground gravity'),
    (8, 'Geophysics', 'Ground', 'Induced polarisation'),
    (9, 'Remote Sensing', NULL, 'Satellite imagery'),
    (10, 'Report', NULL, 'Report text'),
    (11, 'Report', NULL, 'Maps and figures'),
    (12, 'Other', NULL, 'Other (specify)');

-- Units offered for the columns of each template type.
CREATE TABLE REF_UnitCodes (
    TemplateTypeID smallint NOT NULL,
    UnitCode varchar(50) NOT NULL,
    PRIMARY KEY (TemplateTypeID, UnitCode)
);
INSERT INTO REF_UnitCodes VALUES
    (1, 'm'), (1, 'ft'), (1, 'dd'), (1, 'deg'), (1, 'NA'), (1, 'Other? - define:'),
    (2, 'm'), (2, 'ft'), (2, 'deg'), (2, 'NA'), (2, 'Other? - define:'),
    (3, 'm'), (3, 'ft'), (3, 'NA'), (3, 'Other? - define:'),
    (4, 'm'), (4, 'ppm'), (4, 'ppb'), (4, '%'), (4, 'g/t'), (4, 'NA'), (4, 'Other? - define:'),
    (5, 'm'), (5, 'dd'), (5, 'ppm'), (5, 'ppb'), (5, '%'), (5, 'g/t'), (5, 'NA'), (5, 'Other? - define:'),
    (9, 'ppm'), (9, 'ppb'), (9, '%'), (9, 'g/t'), (9, 'NA'), (9, 'Other? - define:'),
    (10, 'm'), (10, 'ppm'), (10, 'ppb'), (10, '%'), (10, 'g/t'), (10, 'NA'), (10, 'Other? - define:');

-- The columns of each template type's data file. RequirementLevel > 0 is required and is the column's place;
-- codes sharing a level stand in for each other. A DatumId makes the code required only for projects on that datum.
CREATE TABLE REF_DataColumnCodes (
    TemplateTypeID smallint NOT NULL,
    DataColumnCode varchar(100) NOT NULL,
    RequirementLevel smallint NOT NULL DEFAULT 0,
    DatumId int,
    UnitesRequired bit NOT NULL DEFAULT 0,
    DefaultUnit varchar(50),
    IsAssay bit NOT NULL DEFAULT 0,
    PRIMARY KEY (TemplateTypeID, DataColumnCode)
);
INSERT INTO REF_DataColumnCodes VALUES
    (1, 'HOLEID', 1, NULL, 0, 'NA', 0),
    (1, 'HOLETYPE', 2, NULL, 0, 'NA', 0),
    (1, 'EASTING_WGS84', 3, 1, 1, 'm', 0), (1, 'NORTHING_WGS84', 4, 1, 1, 'm', 0),
    (1, 'EASTING_GDA94', 3, 3, 1, 'm', 0), (1, 'NORTHING_GDA94', 4, 3, 1, 'm', 0),
    (1, 'EASTING_AGD84', 3, 4, 1, 'm', 0), (1, 'NORTHING_AGD84', 4, 4, 1, 'm', 0),
    (1, 'EASTING_AGD66', 3, 5, 1, 'm', 0), (1, 'NORTHING_AGD66', 4, 5, 1, 'm', 0),
    (1, 'RL', 5, NULL, 1, 'm', 0),
    (1, 'DEPTH', 6, NULL, 1, 'm', 0),
    (1, 'DIP', 7, NULL, 1, 'deg', 0),
    (1, 'AZIMUTH', 8, NULL, 1, 'deg', 0),
    (1, 'PROSPECT', 0, NULL, 0, 'NA', 0),
    (1, 'COMMENTS', 0, NULL, 0, 'NA', 0),
    (1, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (2, 'HOLEID', 1, NULL, 0, 'NA', 0),
    (2, 'DEPTH', 2, NULL, 1, 'm', 0),
    (2, 'DIP', 3, NULL, 1, 'deg', 0),
    (2, 'AZIMUTH', 4, NULL, 1, 'deg', 0),
    (2, 'SURVEY_METHOD', 0, NULL, 0, 'NA', 0),
    (2, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (3, 'HOLEID', 1, NULL, 0, 'NA', 0),
    (3, 'DEPTH_FROM', 2, NULL, 1, 'm', 0),
    (3, 'DEPTH_TO', 3, NULL, 1, 'm', 0),
    (3, 'LITHOLOGY', 4, NULL, 0, 'NA', 0),
    (3, 'WEATHERING', 0, NULL, 0, 'NA', 0),
    (3, 'COMMENTS', 0, NULL, 0, 'NA', 0),
    (3, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (4, 'HOLEID', 1, NULL, 0, 'NA', 0),
    (4, 'SAMPLEID', 2, NULL, 0, 'NA', 0),
    (4, 'DEPTH_FROM', 3, NULL, 1, 'm', 0),
    (4, 'DEPTH_TO', 4, NULL, 1, 'm', 0),
    (4, 'SAMPLE_TYPE', 0, NULL, 0, 'NA', 0),
    (4, 'Au', 0, NULL, 1, 'ppb', 1), (4, 'Cu', 0, NULL, 1, 'ppm', 1), (4, 'Pb', 0, NULL, 1, 'ppm', 1),
    (4, 'Zn', 0, NULL, 1, 'ppm', 1), (4, 'Ni', 0, NULL, 1, 'ppm', 1),
    (4, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (5, 'SAMPLEID', 1, NULL, 0, 'NA', 0),
    (5, 'EASTING_WGS84', 2, 1, 1, 'm', 0), (5, 'NORTHING_WGS84', 3, 1, 1, 'm', 0),
    (5, 'EASTING_GDA94', 2, 3, 1, 'm', 0), (5, 'NORTHING_GDA94', 3, 3, 1, 'm', 0),
    (5, 'EASTING_AGD84', 2, 4, 1, 'm', 0), (5, 'NORTHING_AGD84', 3, 4, 1, 'm', 0),
    (5, 'EASTING_AGD66', 2, 5, 1, 'm', 0), (5, 'NORTHING_AGD66', 3, 5, 1, 'm', 0),
    (5, 'SAMPLE_TYPE', 0, NULL, 0, 'NA', 0),
    (5, 'Au', 0, NULL, 1, 'ppb', 1), (5, 'Cu', 0, NULL, 1, 'ppm', 1), (5, 'Pb', 0, NULL, 1, 'ppm', 1),
    (5, 'Zn', 0, NULL, 1, 'ppm', 1), (5, 'As', 0, NULL, 1, 'ppm', 1),
    (5, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (9, 'SAMPLEID', 1, NULL, 0, 'NA', 0),
    (9, 'QC_TYPE', 2, NULL, 0, 'NA', 0),
    (9, 'STANDARD_ID', 0, NULL, 0, 'NA', 0),
    (9, 'ORIGINAL_SAMPLEID', 0, NULL, 0, 'NA', 0),
    (9, 'Au', 0, NULL, 1, 'ppb', 1), (9, 'Cu', 0, NULL, 1, 'ppm', 1),
    (9, 'Other? - define:', 0, NULL, 0, NULL, 0),
    (10, 'HOLEID', 1, NULL, 0, 'NA', 0),
    (10, 'SAMPLEID', 2, NULL, 0, 'NA', 0),
    (10, 'QC_TYPE', 3, NULL, 0, 'NA', 0),
    (10, 'STANDARD_ID', 0, NULL, 0, 'NA', 0),
    (10, 'ORIGINAL_SAMPLEID', 0, NULL, 0, 'NA', 0),
    (10, 'Au', 0, NULL, 1, 'ppb', 1), (10, 'Cu', 0, NULL, 1, 'ppm', 1),
    (10, 'Other? - define:', 0, NULL, 0, NULL, 0);
