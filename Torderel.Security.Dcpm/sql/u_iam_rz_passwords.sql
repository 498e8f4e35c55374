-- The data-centre password table: one row per consultant number, holding its encrypted password entry.
CREATE TABLE [TORDEREL].[u_iam_rz_passwords] (
    [consultantId] int NOT NULL PRIMARY KEY,
    [data] varbinary(8000) NOT NULL
);
